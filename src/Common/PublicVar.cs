using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// 运行时状态
    /// </summary>
    public static class PublicVar
    {
        public static bool IsExit = false;
        /// <summary>
        /// 本秒已下载字节数(限速用)
        /// </summary>
        public static long DownLength = 0;
        /// <summary>
        /// CID 对应的解析方式
        /// </summary>
        public static Dictionary<int, string> ParseType = new Dictionary<int, string>();
        public static object UserInfo = new Mode.BiliUserInfo();
    }
}
