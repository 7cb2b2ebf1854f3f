/*
 * Describes one part of a video; an instance whose fields are not set keeps Provinces empty, IsMp4
 * true and Qu at -1.
 */
namespace Mode
{
    /// <summary>
    /// 分P信息
    /// </summary>
    public class BiliPInfo
    {
        public int Av;
        public int Cid;
        public int AnimeCID;
        public int P;
        public string PName;
        public string Name;
        public string Provinces = "";
        public bool IsMp4 = true;
        public int Qu = -1;
    }
}
