/*
 * Result shape with an integer Code, a message Msg, and Data held as a string.
 */
namespace Mode
{
    public class ReturnData
    {
        public int Code;
        public string Msg;
        public string Data;
    }
}
