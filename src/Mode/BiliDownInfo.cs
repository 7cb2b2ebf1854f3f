/*
 * Holds a CID, a 1080P flag and the list of DownInfoDurl segments that belong to it.
 */
using System.Collections.Generic;

namespace Mode
{
    /// <summary>
    /// 下载链接信息
    /// </summary>
    public class BiliDownInfo
    {
        public int CID;
        public bool Is1080P;
        public List<DownInfoDurl> Durls;
    }
}
