/*
 * Series record whose Season and Episodes are untyped ArrayList, the same type
 * JsonToDictionary.ToObject builds for JSON arrays, so their elements come back as object and need
 * casting.
 */
using System.Collections;

namespace Mode
{
    /// <summary>
    /// 番剧信息
    /// </summary>
    public class BiliSP
    {
        public int SpID;
        public string Title;
        public string Cover;
        public string Description;
        public int IsFinish;
        public int IsStared;
        public int Weekday;
        public string CreateTime;
        public string Provinces;
        public ArrayList Season;
        public ArrayList Episodes;
    }
}
