/*
 * Download data for one segment: its order, length, size, a combined video-and-audio flag and the
 * candidate Urls.
 */
namespace Mode
{
    /// <summary>
    /// 一段视频(或音频)的下载链接
    /// </summary>
    public class DownInfoDurl
    {
        public int Order;
        public long Length;
        public long Size;
        public bool VideoAndAudio;
        public string[] Urls;
    }
}
