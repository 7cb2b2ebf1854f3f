/*
 * Video record whose DownLoadData lists its parts as BiliPInfo; Program checks Count before it
 * takes the first part. Here Mid is a string, while BiliUserInfo.Mid is an int.
 */
using System.Collections.Generic;

namespace Mode
{
    /// <summary>
    /// 视频信息
    /// </summary>
    public class BiliVideo
    {
        public int Av;
        public string Title;
        public string Description;
        public string Up;
        public string UpImage;
        public string UpSign;
        public string Mid;
        public string Key;
        public string Img;
        public string Sort;
        public string SubSort;
        public long AddTime;
        public long LastUpdateTime;
        public long BilibiliTime;
        public List<BiliPInfo> DownLoadData;
    }
}
