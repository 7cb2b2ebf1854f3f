/*
 * API response shape that keeps the parts in List, a dictionary keyed by string rather than an
 * array. Each item carries the same Page, Part and CID as BiliHtmlInitialState's pages.
 */
using System.Collections.Generic;

namespace Mode.Bilibili
{
    /// <summary>
    /// 视频 API 返回
    /// </summary>
    public class BiliVideoView
    {
        public string Title;
        public string Description;
        public string Author;
        public string Face;
        public string Pic;
        public string TypeName;
        public Dictionary<string, BiliVideoView_ListItem> List;

        public class BiliVideoView_ListItem
        {
            public int Page;
            public string Part;
            public int CID;
        }
    }
}
