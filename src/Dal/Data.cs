/*
 * Turns a fetched video page, or a JSON API response, into a BiliVideo record with a title,
 * description, uploader, categories and a list of parts (BiliPInfo), each part carrying a Cid.
 * ParseData is the entry point. With ApiData it deserializes a BiliVideoView and builds the parts
 * with GetViewPages. Otherwise it cuts fields out of the HTML between marker strings with
 * NewC.GetString and regexes, then calls GetPageInfo, which tries embedded JSON, then several
 * regex patterns, and finally GetCid, which may make further HTTP requests. Every marker, header,
 * URL and pattern is looked up by numeric id through GetResourceString, so parsing depends
 * entirely on that string table and on PublicConfig's cookie and protocol prefix.
 */
namespace Dal
{
    #region 命名空间
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing.Imaging;
    using System.Net;
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web;
    using Common;
    using Mode;
    using Mode.Bilibili;
    using RestSharp;
    #endregion

    /// <summary>
    /// Data 
    /// </summary>
    public static class Data
    {


        #region BiliVideo_Api
        /// <summary>
        /// 解析数据
        /// </summary>
        /// <param name="HtmlCode">源码</param>
        /// <param name="Av">Av号</param>
        /// <param name="ApiData">Api数据</param>
        /// <returns></returns>
        public static BiliVideo ParseData(string HtmlCode, int Av, bool ApiData = false)
        {
            // Av is set before any branch so that every return, including the early placeholder
            // returns, carries the requested number.
            BiliVideo VideoInfo = new BiliVideo();

            VideoInfo.Av = Av;

            //解析 Api 数据
            if (ApiData)
            {
                // DownLoadData is created before the early returns, so API-path results always
                // have a non-null, possibly empty, part list.
                VideoInfo.DownLoadData = new List<BiliPInfo>();
                BiliVideoView View = JsonToDictionary.JSONToObject<BiliVideoView>(HtmlCode);

                // When the raw response contains this marker, the result is a placeholder: the
                // title is resource 6134 if PublicConfig.BilibiliCookie is empty, otherwise
                // resource 6080, and there are no parts.
                if (HtmlCode.Contains(GetResourceString(5960)))
                {
                    VideoInfo.Title = Common.PublicConfig.BilibiliCookie == "" ? GetResourceString(6134) : GetResourceString(6080);
                    return VideoInfo;
                }

                // Either of two other markers gives the fixed placeholder title 6206 and the empty
                // part list.
                if (HtmlCode.Contains(GetResourceString(5942)) || HtmlCode.Contains(GetResourceString(6188)))
                {
                    VideoInfo.Title = GetResourceString(6206);
                    return VideoInfo;
                }

                // The API title is HTML-decoded, made file-name-safe, stripped of pattern 6236,
                // then decoded again; the second decode is guarded, so if it fails the already
                // cleaned title is kept.
                VideoInfo.Title = HttpUtility.HtmlDecode(View.Title);
                VideoInfo.Title = NewC.FormatFileName(VideoInfo.Title);
                VideoInfo.Title = Regex.Replace(VideoInfo.Title, GetResourceString(6236), "");
                try
                {
                    VideoInfo.Title = HttpUtility.HtmlDecode(VideoInfo.Title);
                }
                catch { }
                VideoInfo.Description = HttpUtility.HtmlDecode(View.Description);
                VideoInfo.Description = Regex.Replace(VideoInfo.Description, GetResourceString(6236), "");
                VideoInfo.Up = HttpUtility.HtmlDecode(View.Author);
                VideoInfo.UpImage = View.Face;
                // AddTime and LastUpdateTime are both set to the current time through
                // ConvertDateTimeInt, not to a time read from the response.
                VideoInfo.AddTime = NewC.ConvertDateTimeInt(DateTime.Now);
                VideoInfo.LastUpdateTime = NewC.ConvertDateTimeInt(DateTime.Now);
                VideoInfo.Img = View.Pic.ToString();
                VideoInfo.SubSort = View.TypeName;
                // Sort is derived from the sub-category name; a name GetSort does not know gives
                // its default string.
                VideoInfo.Sort = GetSort(VideoInfo.SubSort);
                VideoInfo.DownLoadData = GetViewPages(View, VideoInfo);
                return VideoInfo;
            }

            //判断页面是否需要登录
            bool NeedLogin = false;
            // On the HTML path, finding any one of the configured NeedLoginKeys in the page stops
            // the parse; the loop stops at the first hit.
            foreach (string Key in Common.PublicConfig.NeedLoginKeys)
            {
                if (HtmlCode.Contains(Key))
                {
                    NeedLogin = true;
                    break;
                }
            }

            // Same placeholder-title rule as the API path, and here the empty part list is created
            // at this point.
            if (NeedLogin)
            {
                VideoInfo.Title = Common.PublicConfig.BilibiliCookie == "" ? GetResourceString(6134) : GetResourceString(6080);
                VideoInfo.DownLoadData = new List<BiliPInfo>();
                return VideoInfo;
            }

            // A page that starts with this resource prefix is treated as an error and its whole
            // text becomes the exception message, so callers must be ready to catch it.
            if (HtmlCode.StartsWith(GetResourceString(7362)))
            {
                throw new Exception(HtmlCode);
            }

            //标题
            VideoInfo.Title = NewC.GetString(HtmlCode, GetResourceString(7388), GetResourceString(7406), false, 0);
            // The title is first cut between markers 7388 and 7406; if that gives an empty string,
            // start marker 7426 is tried with the same end marker.
            if (VideoInfo.Title == "")
            {
                VideoInfo.Title = NewC.GetString(HtmlCode, GetResourceString(7426), GetResourceString(7406), false, 0);
            }

            // The title is then cut from its start up to separator 7486 if it contains one,
            // otherwise up to separator 7492.
            if (VideoInfo.Title.Contains(GetResourceString(7486)))
            {
                VideoInfo.Title = NewC.GetString(VideoInfo.Title, "", GetResourceString(7486), false, 0);
            }
            else
            {
                VideoInfo.Title = NewC.GetString(VideoInfo.Title, "", GetResourceString(7492), false, 0);
            }

            // Three fixed replacements and a trim come first, then pattern 6236 is removed, then a
            // guarded HTML decode runs, and FormatFileName comes last; on the API path, by
            // contrast, FormatFileName runs before the pattern and the second decode.
            VideoInfo.Title = VideoInfo.Title.Replace(GetResourceString(7498), GetResourceString(7504)).Replace(GetResourceString(7510), GetResourceString(7516)).Replace(GetResourceString(7522), GetResourceString(7528)).Trim();
            VideoInfo.Title = Regex.Replace(VideoInfo.Title, GetResourceString(6236), "");
            try
            {
                VideoInfo.Title = HttpUtility.HtmlDecode(VideoInfo.Title);
            }
            catch { }
            VideoInfo.Title = NewC.FormatFileName(VideoInfo.Title);

            //简介
            VideoInfo.Description = NewC.GetString(HtmlCode, GetResourceString(7534), GetResourceString(7594), false, 0);
            // The description is cleaned with the same 6236 pattern as the title but is not
            // HTML-decoded on this path.
            VideoInfo.Description = Regex.Replace(VideoInfo.Description, GetResourceString(6236), "");

            //UP主签名
            VideoInfo.UpSign = NewC.GetString(HtmlCode, GetResourceString(7604), GetResourceString(7658), false, 0);
            VideoInfo.UpSign = Regex.Replace(VideoInfo.UpSign, GetResourceString(6236), "");

            // Key and Up are taken as cut; Up shares end marker 7594 with the description.
            VideoInfo.Key = NewC.GetString(HtmlCode, GetResourceString(7674), GetResourceString(7728), false, 0);
            VideoInfo.Up = NewC.GetString(HtmlCode, GetResourceString(7788), GetResourceString(7594), false, 0);

            try
            {
                // Mid extraction is guarded, so a failure leaves Mid at its default; the later int
                // conversion of Mid is guarded too.
                VideoInfo.Mid = NewC.GetString(HtmlCode, GetResourceString(7838), GetResourceString(1322), false, 0);
            }
            catch { }

            // An Up value that contains marker 7854 is discarded, and an empty Up is then replaced
            // by resource 7878.
            if (VideoInfo.Up.Contains(GetResourceString(7854)))
            {
                VideoInfo.Up = "";
            }

            if (VideoInfo.Up == string.Empty)
            {
                VideoInfo.Up = GetResourceString(7878);
            }

            try
            {
                // BilibiliTime is parsed as an Int64 from the page; a missing marker or
                // non-numeric text falls back to the current time.
                VideoInfo.BilibiliTime = Convert.ToInt64(NewC.GetString(HtmlCode, GetResourceString(7886), GetResourceString(1322), false, 0));
            }
            catch
            {
                VideoInfo.BilibiliTime = NewC.ConvertDateTimeInt(DateTime.Now);
            }
            VideoInfo.LastUpdateTime = NewC.ConvertDateTimeInt(DateTime.Now);

            //分类
            MatchCollection SortMatch = Regex.Matches(HtmlCode, GetResourceString(7906));
            try
            {
                // The first regex match is skipped, the second gives Sort and the third gives
                // SubSort. With only two matches, Sort is set and SubSort is not; with fewer,
                // neither is set.
                VideoInfo.Sort = SortMatch[1].Groups[1].ToString();
                VideoInfo.SubSort = SortMatch[2].Groups[1].ToString();
            }
            catch { }

            //UP主头像
            try
            {
                // The avatar lookup runs only when Mid converts to a positive int; if the
                // conversion throws, both UpImage and the UpSign extracted earlier are cleared.
                if (Convert.ToInt32(VideoInfo.Mid) > 0)
                {
                    GetUpImage(ref VideoInfo);
                }
            }
            catch
            {
                VideoInfo.UpImage = VideoInfo.UpSign = "";
            }

            // The cover URL is cut between markers 7976 and 7758, with 7766 replaced by 7992.
            VideoInfo.Img = NewC.GetString(HtmlCode, GetResourceString(7976), GetResourceString(7758), false, 0).Replace(GetResourceString(7766), GetResourceString(7992));
            // The part list is built last because GetPageInfo copies the finished Title into every
            // part.
            VideoInfo.DownLoadData = GetPageInfo(HtmlCode, VideoInfo);

            return VideoInfo;
        }


        /// <summary>
        /// 获取UP主头像
        /// </summary>
        /// <param name="VideoInfo"></param>
        public static void GetUpImage(ref BiliVideo VideoInfo)
        {
            // Posts the body 9166 + Mid to HttpProt + 9068, with three fixed headers, and reads
            // Data.Face from the JSON reply. Any exception, such as a network error or a reply
            // without Data, is swallowed, and UpImage keeps whatever value it had before.
            try
            {
                WebClient wc = new WebClient
                {
                    Encoding = Encoding.UTF8
                };

                wc.Headers.Set(GetResourceString(8818), Common.PublicConfig.Accept_Language);
                wc.Headers.Set(GetResourceString(8852), GetResourceString(8880));
                wc.Headers.Set(GetResourceString(8980), GetResourceString(8998));

                string Response = wc.UploadString(Common.PublicConfig.HttpProt + GetResourceString(9068), GetResourceString(9154), GetResourceString(9166) + VideoInfo.Mid);

                BiliUpInfo UpInfo = JsonToDictionary.JSONToObject<BiliUpInfo>(Response);
                VideoInfo.UpImage = UpInfo.Data.Face;
            }
            catch
            {

            }

        }


        /// <summary>
        /// 格式化CID码
        /// </summary>
        /// <param name="Cid">Html CID</param>
        /// <param name="VideoInfo">BiliVideo</param>
        /// <param name="Temp">剧集列表</param>
        /// <returns></returns>
        public static int FormatCID(int Cid, BiliVideo VideoInfo, Dictionary<string, object> Temp)
        {
            // Returns Cid unchanged unless Temp holds both key 9178 and key 4106. In that case the
            // two values go to Bilibili.GetAnimeCIDForAnimeIDAndEpisodeID, and a zero result falls
            // back first to the Cid of the first part, then to the input Cid. Example: lookup
            // returns 0, DownLoadData is empty, Cid is 123, so the result is 123. DownLoadData
            // must be non-null when this branch is reached.
            int CidKey = Cid;
            if (Temp.ContainsKey(GetResourceString(9178)) && Temp.ContainsKey(GetResourceString(4106)))
            {
                CidKey = Bilibili.GetAnimeCIDForAnimeIDAndEpisodeID(Convert.ToInt32(Temp[GetResourceString(9178)]), Convert.ToInt32(Temp[GetResourceString(4106)]));

                if (CidKey == 0 && VideoInfo.DownLoadData.Count > 0)
                {
                    CidKey = VideoInfo.DownLoadData[0].Cid;
                }

                if (CidKey == 0)
                    CidKey = Cid;
                return CidKey;
            }

            return CidKey;
        }

        #endregion


        #region 辅组方法
        /// <summary>
        /// Every literal this class uses is fetched by numeric id through
        /// StringResources.Strings.Get.
        /// </summary>
        internal static string GetResourceString(int Id)
        {
            return StringResources.Strings.Get(Id);
        }

        /// <summary>
        /// 子分类对应的分类
        /// </summary>
        private static readonly int[][] SortKeys = new int[][]
        {
            new int[] { 6260, 6278, 6296, 6312, 6328, 6340, 6360, 6380 },
            new int[] { 6388, 6400, 6412, 6420, 6432, 6444, 6452 },
            new int[] { 6470, 6478, 6490, 6520, 6550, 6576, 6584, 6598, 6610, 6632 },
            new int[] { 6644, 6662, 6670, 6684 },
            new int[] { 6696, 6708, 6720, 6732, 6740, 6754, 6768, 6782 },
            new int[] { 6792, 6802, 6818, 6834, 6850, 6866, 6874, 6882, 6890 },
            new int[] { 6898, 6906, 6914, 6924, 6934, 6942, 6950 },
            new int[] { 6958, 6966, 6974, 6984 },
            new int[] { 7002, 7016, 7030, 7042, 7054, 7078 },
            new int[] { 7090, 7102, 7114, 7126, 7138, 7146, 7158 },
            new int[] { 7166, 7178, 7190, 7204, 7218 },
            new int[] { 7232, 7240, 7248 }
        };

        /// <summary>
        /// Parallel to SortKeys: row i of SortKeys lists the resource ids of the sub-categories
        /// that belong to category SortNames[i], and both arrays have twelve entries.
        /// </summary>
        private static readonly int[] SortNames = new int[] { 7256, 7264, 7272, 7280, 7288, 7296, 7304, 7312, 7320, 7328, 7336, 7346 };

        /// <summary>
        /// 根据子分类获取分类
        /// </summary>
        /// <param name="SubSort">子分类</param>
        /// <returns></returns>
        private static string GetSort(string SubSort)
        {
            // Scans the rows in order and returns the category of the first row holding a matching
            // sub-category string; for example, a SubSort equal to resource 6388 returns resource
            // 7264. With no match, resource 7354 is returned.
            for (int i = 0; i < SortKeys.Length; i++)
            {
                foreach (int Id in SortKeys[i])
                {
                    if (SubSort == GetResourceString(Id))
                    {
                        return GetResourceString(SortNames[i]);
                    }
                }
            }
            return GetResourceString(7354);
        }
        #endregion

        private static List<BiliPInfo> GetViewPages(BiliVideoView View, BiliVideo VideoInfo)
        {
            // One part is made for each entry of View.List, in dictionary enumeration order. PName
            // is the page number, separator 7998, then the part title, and each part repeats the
            // video title and NewC.GetProvinces of that title.
            List<BiliPInfo> Pages = new List<BiliPInfo>();
            foreach (KeyValuePair<string, BiliVideoView.BiliVideoView_ListItem> L in View.List)
            {
                BiliVideoView.BiliVideoView_ListItem Item = L.Value;
                Pages.Add(new BiliPInfo()
                {
                    Av = VideoInfo.Av,
                    Cid = Convert.ToInt32(Item.CID),
                    PName = Item.Page + GetResourceString(7998) + Item.Part,
                    Name = VideoInfo.Title,
                    Provinces = NewC.GetProvinces(VideoInfo.Title),
                    P = Item.Page
                });
            }
            return Pages;
        }



        private static List<BiliPInfo> GetPageInfo(string Html, BiliVideo VideoInfo)
        {
            List<BiliPInfo> Pages = new List<BiliPInfo>();
            // The text between markers 864 and 8004 gets resource 926 appended before it is
            // deserialized; when nothing was found, the result equals 926 alone and
            // deserialization is skipped.
            string JsonData = Common.NewC.GetString(Html, GetResourceString(864), GetResourceString(8004), false, 0) + GetResourceString(926);
            BiliHtmlInitialState HtmlInitialState = null;
            if (JsonData != GetResourceString(926))
            {
                HtmlInitialState = JsonToDictionary.JSONToObject<BiliHtmlInitialState>(JsonData);
            }
            // Sources are tried in order: VideoData pages from the embedded state, then an episode
            // list from the same JSON, then regexes 8042, 8188 and 8278, and finally a single part
            // from GetCid.
            if (HtmlInitialState != null && HtmlInitialState.VideoData != null)
            {
                foreach (BiliHtmlInitialState.BiliHtmlInitialState_VideoData_PagesItem Item in HtmlInitialState.VideoData.Pages)
                {
                    Pages.Add(new BiliPInfo()
                    {
                        Av = VideoInfo.Av,

                        Cid = Convert.ToInt32(Item.CID),
                        PName = Item.Page + GetResourceString(7998) + Item.Part,
                        Name = VideoInfo.Title,
                        Provinces = NewC.GetProvinces(VideoInfo.Title),
                        P = Item.Page
                    });
                }
                return Pages;
            }
            else
            {
                if (HtmlInitialState != null)
                {
                    // The same JSON is parsed again as a dictionary and list 8014 is read from it.
                    // Its episodes are added, but control still falls through to the regex
                    // fallbacks, so parts from a later regex are appended after them.
                    Dictionary<string, object> rgDict = JsonToDictionary.JSONToObject<Dictionary<string, object>>(JsonData);
                    ArrayList EpList = rgDict[GetResourceString(8014)] as ArrayList;
                    foreach (Dictionary<string, object> Item in EpList)
                    {
                        Pages.Add(new BiliPInfo()
                        {
                            Av = VideoInfo.Av,

                            Cid = Convert.ToInt32(Item[GetResourceString(4144)]),
                            PName = Item[GetResourceString(8030)] + GetResourceString(7998) + Item[GetResourceString(974)],
                            Name = VideoInfo.Title,
                            Provinces = NewC.GetProvinces(VideoInfo.Title),
                            P = Convert.ToInt32(Item[GetResourceString(8030)])
                        });
                    }
                }

                MatchCollection BmdMatch = Regex.Matches(Html, GetResourceString(8042));

                // For regex 8042, group 1 is the part name and group 2 the Cid; page numbers are
                // 1, 2, 3 in match order rather than read from the page.
                if (BmdMatch.Count > 0)
                {
                    int PageIndex = 1;
                    foreach (Match OMatch in BmdMatch)
                    {
                        Pages.Add(new BiliPInfo()
                        {
                            Av = VideoInfo.Av,

                            Cid = Convert.ToInt32(OMatch.Groups[2].Value),
                            PName = HttpUtility.HtmlDecode(OMatch.Groups[1].Value),
                            Name = VideoInfo.Title,
                            Provinces = NewC.GetProvinces(VideoInfo.Title),
                            P = PageIndex++

                        });
                    }
                    return Pages;
                }

                BmdMatch = Regex.Matches(Html, GetResourceString(8188));

                if (BmdMatch.Count > 0)
                {
                    // For regex 8188, group 3 is the Cid, and group 2 goes through ToGB2312 and is
                    // formatted with the page index into format 1028.
                    int PageIndex = 1;
                    foreach (Match OMatch in BmdMatch)
                    {
                        Pages.Add(new BiliPInfo()
                        {
                            Av = VideoInfo.Av,
                            Cid = Convert.ToInt32(OMatch.Groups[3].Value),
                            PName = HttpUtility.HtmlDecode(string.Format(GetResourceString(1028), PageIndex, NewC.ToGB2312(OMatch.Groups[2].Value))),
                            Name = VideoInfo.Title,
                            Provinces = NewC.GetProvinces(VideoInfo.Title),
                            P = PageIndex++
                        });
                    }
                    return Pages;
                }

                BmdMatch = Regex.Matches(Html, GetResourceString(8278));

                // When regex 8278 finds nothing, one part with P = 1 is added, and its Cid and
                // name come from GetCid on the whole page.
                if (BmdMatch.Count == 0)
                {
                    Pages.Add(new BiliPInfo()
                    {
                        Av = VideoInfo.Av,
                        Cid = GetCid(Html, VideoInfo.Av, out string PName1),
                        PName = PName1,
                        Name = VideoInfo.Title,
                        Provinces = NewC.GetProvinces(VideoInfo.Title),
                        P = 1
                    });
                }
                else
                {
                    int PageIndex = 1;
                    foreach (Match OMatch in BmdMatch)
                    {
                        // Each match's group 1, prefixed with resource 8354, goes to GetCid, which
                        // fetches it when it starts with 8418, so every match can cost network
                        // requests. The name from GetCid is used when it is non-empty; otherwise
                        // group 2 is used.
                        int Key = GetCid(GetResourceString(8354) + OMatch.Groups[1].Value, VideoInfo.Av, out string PName);
                        Pages.Add(new BiliPInfo()
                        {
                            Av = VideoInfo.Av,
                            Cid = Key,
                            PName = PName == "" ? NewC.ToGB2312(OMatch.Groups[2].Value) : PName,
                            Name = VideoInfo.Title,
                            Provinces = NewC.GetProvinces(VideoInfo.Title),
                            P = PageIndex++
                        });
                    }
                }
                return Pages;
            }

        }

        private static int GetCid(string Html, int Av, out string PName)
        {
            // Returns 0 when every step fails, because all exceptions are swallowed. The steps run
            // in order: a number after marker 8404; then, for input starting with 8418, a fetch
            // with the cookie; then three lowercase marker pairs; then a redirect lookup by Av.
            int Key = 0;

            // PName is assigned before the try so the out parameter is always set; it stays empty
            // unless the redirect branch gets that far.
            PName = "";

            try
            {
                try
                {
                    Key = Convert.ToInt32(Common.NewC.GetString(Html, GetResourceString(8404), "", false, 0));
                }
                catch { }
                // A positive number found directly after marker 8404 is returned at once, with no
                // HTTP request.
                if (Key > 0) return Key;

                if (Html.StartsWith(GetResourceString(8418)))
                {
                    Html = Common.NewC.GET_HTTP(Html, Common.PublicConfig.BilibiliCookie, false);
                }
                // The text is lowercased, so markers 8430, 8442 and 8458 match only lowercase
                // text; each later pair is tried only while Key is still 0, and a failed TryParse
                // leaves Key at 0.
                int.TryParse(Common.NewC.GetString(Html.ToLower(), GetResourceString(8430), GetResourceString(1840), false, 0), out Key);
                if (Key == 0) int.TryParse(Common.NewC.GetString(Html.ToLower(), GetResourceString(8442), GetResourceString(1322), false, 0), out Key);
                if (Key == 0) int.TryParse(Common.NewC.GetString(Html.ToLower(), GetResourceString(8458), GetResourceString(4244), false, 0), out Key);

                if (Key == 0)
                {
                    // Format 8472 is filled with HttpProt and Av and resolved through Get302Url;
                    // an empty result skips the remaining lookups.
                    string HtmlCode = Common.NewC.Get302Url(string.Format(GetResourceString(8472), Common.PublicConfig.HttpProt, Av));

                    if (HtmlCode != "")
                    {

                        string R = Common.NewC.GetString(HtmlCode, GetResourceString(8546), "", false, 0);
                        string Ret = Common.NewC.GET_HTTP(Common.PublicConfig.HttpProt + GetResourceString(8552) + R + GetResourceString(8636), "", false);
                        Dictionary<string, object> RetDict = JsonToDictionary.JSONToObject<Dictionary<string, object>>(Ret);
                        // The part name is read through the nested keys 3796, 8650 and 8682; a
                        // missing key throws, the exception is swallowed, and Key stays 0.
                        PName = ((Dictionary<string, object>)((Dictionary<string, object>)RetDict[GetResourceString(3796)])[GetResourceString(8650)])[GetResourceString(8682)].ToString();
                        PName = HttpUtility.HtmlDecode(PName);

                        // The second request is a POST of body 8792 + R without the cookie, and
                        // the Cid is read from 3796 then 4144. If this step fails, PName may
                        // already be set while Key is still 0.
                        Ret = Common.NewC.POST_HTTP(Common.PublicConfig.HttpProt + GetResourceString(8704), GetResourceString(8792) + R, "", false);
                        RetDict = JsonToDictionary.JSONToObject<Dictionary<string, object>>(Ret);
                        Key = Convert.ToInt32(((Dictionary<string, object>)RetDict[GetResourceString(3796)])[GetResourceString(4144)]);

                    }
                }
            }
            catch
            {

            }
            return Key;
        }
    }
}
