/*
 * Download task; Program sets only Pinfo, which leaves Type at 单P and both 1080P flags false.
 */
namespace Mode
{
    /// <summary>
    /// 下载任务
    /// </summary>
    public class JJDownInfo
    {
        public BiliPInfo Pinfo;
        public DownType Type;
        public bool Have1080P;
        public bool Is1080P;
    }
}
