/*
 * Has two values; 单P is 0, so it is the default for JJDownInfo.Type.
 */
namespace Mode
{
    public enum DownType
    {
        单P,
        单P伪_新
    }
}
