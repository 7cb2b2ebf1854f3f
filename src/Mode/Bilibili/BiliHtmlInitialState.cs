/*
 * Nested classes mirror a page's initial-state JSON: VideoData holds Pages, and each page has a
 * page number, a part name and a CID. All members are public fields, which JsonSerializer binds
 * only when IncludeFields is set.
 */
using System.Collections.Generic;

namespace Mode.Bilibili
{
    /// <summary>
    /// 视频页面的 window.__INITIAL_STATE__
    /// </summary>
    public class BiliHtmlInitialState
    {
        public BiliHtmlInitialState_VideoData VideoData;

        public class BiliHtmlInitialState_VideoData
        {
            public List<BiliHtmlInitialState_VideoData_PagesItem> Pages;
        }

        public class BiliHtmlInitialState_VideoData_PagesItem
        {
            public int Page;
            public string Part;
            public int CID;
        }
    }
}
