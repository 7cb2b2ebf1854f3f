/*
 * Resolves video details, series ("bangumi") data, favourite folders, upload lists and download
 * URLs from Bilibili web and app endpoints, returning Mode objects or nested string dictionaries.
 * Every endpoint template, JSON key, regex and marker comes from the shared string table through
 * GetString, and the static constructor fills ErrorMarkers and DurlPattern before any method runs.
 * GetDownInfo is the central download path: it tries up to four request URLs in turn, and the
 * per-CID tag it reads and writes in Common.PublicVar.ParseType decides which stages later calls
 * skip. Series lookups chain episode, season and media IDs through GetAnimeJSON, BuildBiliSPObject
 * and the CID finders, each issuing its own HTTP requests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Dal
{
    public static class Bilibili
    {
        /// <summary>
        /// Eight marker strings loaded once by the static constructor. GetVideoInfo treats an API
        /// reply that contains any of them as a failed call and refetches through the page route.
        /// </summary>
        private static readonly string[] ErrorMarkers;

        /// <summary>
        ///     Av号与番剧CID缓存
        /// </summary>
        private static Dictionary<int, int> AnimeCidCache;

        /// <summary>
        /// Stream-entry regex used directly by the app, web and fallback stages of GetDownInfo, and
        /// as the second pattern in MatchVideoStreams. GetDownInfo reads its groups 1 to 3 as
        /// order, length and size.
        /// </summary>
        private static readonly string DurlPattern;

        /// <summary>
        /// Runs before any member of the class is used, so every method can rely on ErrorMarkers
        /// and DurlPattern being filled. AnimeCidCache starts empty.
        /// </summary>
        static Bilibili()
        {
            ErrorMarkers = new[]
            {
                GetString(5862), GetString(5880), GetString(5904), GetString(5924),
                GetString(5942), GetString(5960), GetString(5988), GetString(6006)
            };
            AnimeCidCache = new Dictionary<int, int>();
            DurlPattern = GetString(1328);
        }

        /// <summary>
        /// Every URL template, JSON key, regex and marker in this class is fetched by numeric id
        /// from the shared string table, so changing an id changes the request or parse step that
        /// uses it.
        /// </summary>
        private static string GetString(int id)
        {
            return StringResources.Strings.Get(id);
        }

        /// <summary>
        /// Returns true as soon as any marker is found as an ordinal substring of text, and false
        /// only after all eight have been checked.
        /// </summary>
        private static bool HasErrorMarker(string text)
        {
            for (int i = 0; i < ErrorMarkers.Length; i++)
            {
                if (text.Contains(ErrorMarkers[i]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        ///     通过视频Av号获取视频信息
        /// </summary>
        /// <param name="Av"></param>
        /// <param name="Page"></param>
        /// <returns></returns>
        public static Mode.BiliVideo GetVideoInfo(int Av, int Page = 1)
        {
            // IsApi records which route produced json. Data.ParseData receives it to pick the
            // response shape, and the catch block below uses it to retry only when the failed
            // parse was of the API reply.
            var IsApi = true;
            var result = new Mode.BiliVideo();
            // The API URL embeds the Av, the current Unix time from ConvertDateTimeInt and the
            // page. Only this route uses Page; the page route formats just the protocol and Av.
            var url = string.Format(GetString(0), Av, Common.NewC.ConvertDateTimeInt(DateTime.Now), Page);
            // The signature is the lowercase MD5 of the unsigned URL followed by a fixed suffix
            // from the table. It is placed into the outer template together with the configured
            // protocol.
            var apiUrl = string.Format(GetString(192), url,
                Common.NewC.Get_MD5(url + GetString(276), false).ToLower(), Common.PublicConfig.HttpProt);
            var json = Common.NewC.GET_HTTP(apiUrl, "", Common.PublicConfig.Debug);
            // In debug mode the request URL and the raw reply are written to the temp directory.
            // Write failures are swallowed so that logging never stops the lookup.
            if (Common.PublicConfig.Debug)
            {
                try
                {
                    File.WriteAllText(Common.PublicConfig.TempDir + GetString(344), apiUrl);
                    File.WriteAllText(Common.PublicConfig.TempDir + GetString(380), json);
                }
                catch { }
            }
            // An empty reply, or one carrying any error marker, switches to the HTML page route,
            // which sends the user's cookie, and marks the result as non-API.
            if (json == "" || HasErrorMarker(json))
            {
                IsApi = false;
                json = Common.NewC.GET_HTTP(string.Format(GetString(418), Common.PublicConfig.HttpProt, Av),
                    Common.PublicConfig.BilibiliCookie, Common.PublicConfig.Debug);
                if (Common.PublicConfig.Debug)
                {
                    try
                    {
                        File.WriteAllText(Common.PublicConfig.TempDir + GetString(490), json);
                    }
                    catch { }
                }
            }
            // When the reply signals that the video has moved, the new Av is cut from the
            // lowercased text between two markers. Any letters in those markers must therefore be
            // lowercase to match.
            if (json.Contains(GetString(526)))
            {
                var movedAvText = Common.NewC.GetString(json.ToLower(), GetString(574), GetString(616), false, 0);
                int movedAv;
                // A non-numeric extract aborts the whole lookup with an exception instead of
                // parsing the redirect page.
                if (!int.TryParse(movedAvText, out movedAv))
                {
                    throw new Exception(GetString(624));
                }
                Av = movedAv;
                // Av is overwritten before the refetch, so both the page request and ParseData use
                // the target video. Debug logging is off for this request.
                json = Common.NewC.GET_HTTP(string.Format(GetString(418), Common.PublicConfig.HttpProt, Av),
                    Common.PublicConfig.BilibiliCookie, false);
            }
            // If parsing the API reply throws, the whole page route is run once more, including
            // the moved-video check, and a second failure propagates to the caller. If the page
            // route was the one that failed, the exception is swallowed and the empty BiliVideo
            // created above is returned.
            try
            {
                result = Data.ParseData(json, Av, IsApi);
            }
            catch
            {
                if (IsApi)
                {
                    IsApi = false;
                    json = Common.NewC.GET_HTTP(string.Format(GetString(418), Common.PublicConfig.HttpProt, Av),
                        Common.PublicConfig.BilibiliCookie, false);
                    // Same moved-video handling as above, repeated for the retry path.
                    if (json.Contains(GetString(526)))
                    {
                        var movedAvText = Common.NewC.GetString(json.ToLower(), GetString(574), GetString(616), false, 0);
                        int movedAv;
                        if (!int.TryParse(movedAvText, out movedAv))
                        {
                            throw new Exception(GetString(624));
                        }
                        Av = movedAv;
                        json = Common.NewC.GET_HTTP(string.Format(GetString(418), Common.PublicConfig.HttpProt, Av),
                            Common.PublicConfig.BilibiliCookie, false);
                    }
                    result = Data.ParseData(json, Av, IsApi);
                }
            }
            return result;
        }

        /// <summary>
        /// Scrapes the season page for the text between two markers and converts it to a media ID.
        /// On any failure or an empty extract the original ID is returned unchanged, so callers get
        /// a number either way.
        /// </summary>
        public static int GetBangumiMediaIDForSSID(int ID)
        {
            try
            {
                string REQUESTURL = string.Format(GetString(646), Common.PublicConfig.HttpProt, ID);
                string html = Common.NewC.GET_HTTP(REQUESTURL, Common.PublicConfig.BilibiliCookie, Common.PublicConfig.Debug);
                html = Common.NewC.GetString(html, GetString(732), GetString(768), false, 0);
                if (!string.IsNullOrEmpty(html))
                {
                    return Convert.ToInt32(html);
                }
            }
            catch
            {
            }
            return ID;
        }

        /// <summary>
        /// Season IDs are first converted to media IDs; every other check type is used directly as
        /// a media ID. Any failure along the way returns null, whether it comes from the request, a
        /// cast or a missing key.
        /// </summary>
        public static Dictionary<string, object> GetBangumiMediaInfo(int ID, Mode.CheckResult.CheckType CRType)
        {
            try
            {
                if (CRType == Mode.CheckResult.CheckType.iBilibiliSSID)
                {
                    ID = GetBangumiMediaIDForSSID(ID);
                }
                string REQUESTURL = string.Format(GetString(776), Common.PublicConfig.HttpProt, ID);
                string html = Common.NewC.GET_HTTP(REQUESTURL, Common.PublicConfig.BilibiliCookie, Common.PublicConfig.Debug);
                // The text between two page markers gets a fixed suffix from the table before
                // being parsed as JSON. The episode list lives under the object named by the
                // top-level key.
                html = Common.NewC.GetString(html, GetString(864), GetString(918), false, 0) + GetString(926);
                Dictionary<string, object> jsonObjects = Common.JsonToDictionary.JSONToObject<Dictionary<string, object>>(html);
                int index = 0;
                int ep_index = 0;
                // index mirrors the foreach position so that the same element can be fetched as a
                // dictionary and its title changed in place.
                foreach (object episode in (ArrayList)((Dictionary<string, object>)jsonObjects[GetString(932)])[GetString(954)])
                {
                    var ep = (Dictionary<string, object>)((ArrayList)((Dictionary<string, object>)jsonObjects[GetString(932)])[GetString(954)])[index];
                    // An empty title is replaced by a template filled with the episode's other
                    // field. A non-empty title whose first character is not a digit is rewritten
                    // with a second template that combines both fields. Example: "5" stays as it
                    // is, while "" and "abc" are rewritten; ep_index only receives the parse and
                    // is not read.
                    if (ep[GetString(974)].ToString() == "")
                    {
                        ep[GetString(974)] = string.Format(GetString(1000), ep[GetString(1014)]);
                    }
                    else
                    {
                        if (!int.TryParse(ep[GetString(974)].ToString().Substring(0, 1), out ep_index))
                        {
                            ep[GetString(974)] = string.Format(GetString(1028), ep[GetString(1014)], ep[GetString(974)]);
                        }
                    }
                    index++;
                }
                ((Dictionary<string, object>)jsonObjects[GetString(932)]).Add(GetString(1046), ((Dictionary<string, object>)jsonObjects[GetString(932)])[GetString(1076)]);
                return (Dictionary<string, object>)jsonObjects[GetString(932)];
            }
            catch
            {
                return null;
            }
        }

        /// <summary> 获取下载链接 - 解析视频流 </summary>
        /// <param name="json"> 请求结果 </param>
        /// <param name="quality"> 请求清晰度 </param>
        /// <param name="audioUrls"> 音频链接 </param>
        /// <returns> 视频流匹配结果 </returns>
        private static MatchCollection MatchVideoStreams(string json, int quality, out string[] audioUrls)
        {
            // audioUrls stays null unless stream matches exist and the reply contains the audio
            // marker. GetDownInfo uses that null to tell combined stream entries from separate
            // video and audio entries.
            audioUrls = null;
            // Patterns are tried in order and the first one that yields any match wins. The order
            // is: the primary pattern; DurlPattern, but only when a cut section contains a given
            // marker; a pattern formatted with the requested quality (which may be -1); and
            // finally a pattern run over the last marked section only.
            MatchCollection matches = Regex.Matches(json, GetString(1090));
            if (matches.Count == 0 &&
                Common.NewC.GetString(json, GetString(1248), GetString(1284), false, 0).Contains(GetString(1322)))
            {
                matches = Regex.Matches(json, DurlPattern);
            }
            if (matches.Count == 0)
            {
                matches = Regex.Matches(json, string.Format(GetString(1500), quality));
            }
            if (matches.Count == 0)
            {
                // GetLastString takes the last section between the two markers, so the fourth
                // pattern never scans the rest of the reply.
                string section = Common.NewC.GetLastString(json, GetString(1574), GetString(1592), true, 0);
                matches = Regex.Matches(section, GetString(1612));
            }
            // Audio is extracted only when video matches exist and the reply contains the audio
            // marker. The last audio section is the one searched.
            if (matches.Count > 0 && json.Contains(GetString(1574)))
            {
                string audioSection = Common.NewC.GetLastString(json, GetString(1662), GetString(1680), true, 0);
                MatchCollection audioMatches = Regex.Matches(audioSection, GetString(1700));
                try
                {
                    // HightAudio picks the first audio match, otherwise the last; with a single
                    // match both settings pick the same entry. With no audio matches the index is
                    // out of range, and the catch reports this with the same exception as an empty
                    // URL list.
                    string audio = Common.PublicConfig.HightAudio
                        ? audioMatches[0].ToString()
                        : audioMatches[audioMatches.Count - 1].ToString();
                    MatchCollection audioUrlMatches = Regex.Matches(audio, GetString(1750));
                    if (audioUrlMatches.Count == 0)
                    {
                        throw new Exception(GetString(1790));
                    }
                    audioUrls = new string[audioUrlMatches.Count];
                    for (int i = 0; i < audioUrlMatches.Count; i++)
                    {
                        // Group 1 holds each audio URL. The same fixed replacement that
                        // GetDownInfo applies to video URLs is applied here.
                        audioUrls[i] = audioUrlMatches[i].Groups[1].ToString().Replace(GetString(1826), GetString(1840));
                    }
                }
                catch
                {
                    throw new Exception(GetString(1790));
                }
            }
            return matches;
        }

        /// <summary>
        ///     获取视频下载链接
        /// </summary>
        /// <param name="Av">视频号</param>
        /// <param name="CID">视频CID</param>
        /// <param name="IsMp4">是否Mp4</param>
        /// <param name="Qu">清晰度</param>
        /// <param name="Provinces">地区识别</param>
        /// <param name="needBigVip">需要大会员权限</param>
        /// <returns></returns>
        public static Mode.BiliDownInfo GetDownInfo(int Av, int CID, bool IsMp4 = true, int Qu = -1,
            string Provinces = "", bool needBigVip = false)
        {
            // Matching an empty string gives an empty collection, so the Count checks below work
            // even when stage one is skipped.
            MatchCollection matchCollection = Regex.Matches("", GetString(1846));
            string[] audioUrls = null;
            var downInfo = new Mode.BiliDownInfo();
            downInfo.CID = CID;
            downInfo.Durls = new List<Mode.DownInfoDurl>();
            var requestUrl = "";
            var json = "";
            // The tag stored for this CID by an earlier call decides which stages run. With no tag
            // (the default) all four may run. With the app tag the play stage is skipped; with the
            // web tag the play and app stages are skipped; with the fallback tag only the fallback
            // stage runs.
            var parseType = GetParseTypeName(CID);

            if (parseType != GetString(1854) && parseType != GetString(1872) && parseType != GetString(1886))
            {
                // Stage one uses the play URL. A non-empty Provinces skips the direct request, so
                // only the help client is asked, and it receives the region and the VIP flag.
                requestUrl = BuildPlayUrl(Av, CID, Qu, IsMp4);
                if (string.IsNullOrEmpty(Provinces))
                {
                    json = Common.NewC.GET_HTTP(requestUrl, Common.PublicConfig.BilibiliCookie, true);
                    matchCollection = MatchVideoStreams(json, Qu, out audioUrls);
                }
                // The help client is a second attempt, used only when it is enabled in config and
                // connected. Its reply goes through the same matcher.
                if (matchCollection.Count == 0 && Common.PublicConfig.UseHelpClient && Common.SocketClient.IsConnect)
                {
                    json = Common.SocketClient.NeedHelp(requestUrl, needBigVip, Provinces);
                    matchCollection = MatchVideoStreams(json, Qu, out audioUrls);
                }
            }

            // Stage two uses the signed app URL, matched with DurlPattern only, so it never yields
            // separate audio. On success the app tag is stored. If an earlier stage already
            // matched, the default tag is written instead.
            if (parseType != GetString(1872) && parseType != GetString(1886))
            {
                if (matchCollection.Count == 0)
                {
                    requestUrl = BuildAppPlayUrl(CID, Qu, IsMp4);
                    if (string.IsNullOrEmpty(Provinces))
                    {
                        json = Common.NewC.GET_HTTP(requestUrl, Common.PublicConfig.BilibiliCookie, true);
                        matchCollection = Regex.Matches(json, DurlPattern);
                    }
                    if (matchCollection.Count == 0 && Common.PublicConfig.UseHelpClient && Common.SocketClient.IsConnect)
                    {
                        json = Common.SocketClient.NeedHelp(requestUrl, needBigVip, Provinces);
                        matchCollection = Regex.Matches(json, DurlPattern);
                    }
                    if (matchCollection.Count > 0)
                    {
                        StoreParseType(CID, GetString(1854));
                    }
                }
                else
                {
                    StoreParseType(CID, GetString(1896));
                }
            }

            // Stage three uses the web URL, requested without the cookie, with the same
            // help-client fallback. On success the web tag is stored, and existing matches again
            // write the default tag.
            if (parseType != GetString(1886))
            {
                if (matchCollection.Count == 0)
                {
                    requestUrl = BuildWebPlayUrl(CID, Qu, IsMp4);
                    if (string.IsNullOrEmpty(Provinces))
                    {
                        json = Common.NewC.GET_HTTP(requestUrl, "", true);
                        matchCollection = Regex.Matches(json, DurlPattern);
                    }
                    if (matchCollection.Count == 0 && Common.PublicConfig.UseHelpClient && Common.SocketClient.IsConnect)
                    {
                        json = Common.SocketClient.NeedHelp(requestUrl, needBigVip, Provinces);
                        matchCollection = Regex.Matches(json, DurlPattern);
                    }
                    if (matchCollection.Count > 0)
                    {
                        StoreParseType(CID, GetString(1872));
                    }
                }
                else
                {
                    StoreParseType(CID, GetString(1896));
                }
            }

            // Stage four, the fallback URL, runs whenever nothing has matched yet. It always makes
            // a direct request with the cookie, even when Provinces is set. On success the
            // fallback tag is stored, so later calls for this CID go straight to this stage.
            if (matchCollection.Count == 0)
            {
                requestUrl = BuildFallbackPlayUrl(CID, Qu, IsMp4);
                json = Common.NewC.GET_HTTP(requestUrl, Common.PublicConfig.BilibiliCookie, true);
                matchCollection = Regex.Matches(json, DurlPattern);
                if (matchCollection.Count > 0)
                {
                    StoreParseType(CID, GetString(1886));
                }
            }

            // Is1080P is read from the last reply fetched. That is the reply of the stage that
            // ended the search, or of the last failed attempt when nothing matched.
            downInfo.Is1080P = json.Contains(GetString(1914)) || json.Contains(GetString(1962)) ||
                               json.Contains(GetString(2034));

            // Each stream match becomes one entry. Its URLs come from the first URL pattern, or
            // from the second when the first finds none, each trimmed and given the fixed
            // replacement.
            foreach (Match match in matchCollection)
            {
                MatchCollection urlMatches = Regex.Matches(match.ToString(), GetString(2084));
                if (urlMatches.Count == 0)
                {
                    urlMatches = Regex.Matches(match.ToString(), GetString(1750));
                }
                var array = new string[urlMatches.Count];
                var urls = new string[0];
                for (int i = 0; i < urlMatches.Count; i++)
                {
                    array[i] = urlMatches[i].Groups[1].Value.Trim().Replace(GetString(1826), GetString(1840));
                }
                int index = 0;
                foreach (string url in array)
                {
                    index++;
                    MatchCollection excluded = Regex.Matches(url, GetString(2140));
                    var urlList = new List<string>(array);
                    if (excluded.Count != 0)
                    {
                        urlList.RemoveAt(index - 1);
                    }
                    urls = urlList.ToArray();
                }

                // For stream-entry matches, groups 1 to 3 give order, length and size. When
                // separate audio exists these values are zero, VideoAndAudio is true, and an audio
                // entry holding audioUrls follows every video entry. Example: two video matches
                // with audio give four entries: video, audio, video, audio.
                downInfo.Durls.Add(new Mode.DownInfoDurl
                {
                    Order = audioUrls == null ? Convert.ToInt32(match.Groups[1].Value) : 0,
                    Length = audioUrls == null ? Convert.ToInt64(match.Groups[2].Value) : 0L,
                    Size = audioUrls == null ? Convert.ToInt64(match.Groups[3].Value) : 0L,
                    VideoAndAudio = audioUrls != null,
                    Urls = urls
                });
                if (audioUrls != null)
                {
                    downInfo.Durls.Add(new Mode.DownInfoDurl
                    {
                        Order = 0,
                        Length = 0L,
                        Size = 0L,
                        VideoAndAudio = true,
                        Urls = audioUrls
                    });
                }
            }
            return downInfo;
        }

        /// <summary>
        ///     获取视频下载信息
        /// </summary>
        /// <param name="Pinfo">实例化传入参数</param>
        /// <param name="is1080P">是否1080P</param>
        /// <returns>
        ///     视频下载链接
        /// </returns>
        public static Mode.BiliDownInfo GetDownInfo(Mode.BiliPInfo Pinfo, bool is1080P = false)
        {
            // Tries the part's own CID first, but only if it is positive. If that yields no durls,
            // an anime CID is resolved from the Av when none is set, stored back into Pinfo, and
            // used for a second attempt. A lookup result of 0 leaves the empty result.
            var biliDownInfo = new Mode.BiliDownInfo();
            if (Pinfo.Cid > 0)
            {
                // is1080P fills the needBigVip parameter, so it only travels with help-client
                // requests.
                biliDownInfo = GetDownInfo(Pinfo.Av, Pinfo.Cid, Pinfo.IsMp4, Pinfo.Qu, Pinfo.Provinces, is1080P);
            }
            if (biliDownInfo.Durls == null || biliDownInfo.Durls.Count == 0)
            {
                if (Pinfo.AnimeCID <= 0)
                {
                    Pinfo.AnimeCID = GetAnimeCIDForAv(Pinfo.Av);
                }
                if (Pinfo.AnimeCID > 0)
                {
                    biliDownInfo = GetDownInfo(Pinfo.Av, Pinfo.AnimeCID, Pinfo.IsMp4, Pinfo.Qu, Pinfo.Provinces, is1080P);
                }
            }
            return biliDownInfo;
        }

        /// <summary>
        ///     获取用户收藏夹列表
        /// </summary>
        /// <param name="Mid">UID(默认为当前登录账户)</param>
        /// <returns>收藏夹字典</returns>
        public static Dictionary<string, Dictionary<string, string>> GetFolderList(int Mid = -1)
        {
            // A negative Mid stands for the logged-in account, whose Mid is read from a new
            // BiliUserInfo.
            if (Mid < 0)
            {
                var usermodel = new Mode.BiliUserInfo();
                Mid = usermodel.Mid;
            }
            var apistring = string.Format(GetString(2178), Common.PublicConfig.HttpProt, Mid);
            var MediaId = string.Empty;
            var reobj = Common.NewC.GET_HTTP(apistring, Common.PublicConfig.BilibiliCookie, false);
            var jsonobjs = Common.JsonToDictionary.JSONToObject<Dictionary<string, object>>(reobj);
            var dicretobj = new Dictionary<string, Dictionary<string, string>>();
            // The first entry, under a fixed key, carries the Mid so that GetFolderVideo can build
            // its page URLs without another parameter.
            dicretobj.Add(GetString(2300), new Dictionary<string, string>()
            {
                    { GetString(2312), Mid.ToString() }
            });
            // Folders are added only when the status field equals the success value. Otherwise
            // only the Mid entry is returned.
            if (jsonobjs[GetString(2322)].ToString() == GetString(2334))
            {
                var Itemlist = jsonobjs[GetString(2340)] as ArrayList;
                // Keys count down from the folder total in listed order. Example: three folders
                // get the keys "3", "2" and "1", so the dictionary holds the folder count plus one
                // entries.
                var itemIndex = Itemlist.Count;
                foreach (Dictionary<string, object> item in Itemlist)
                {
                    MediaId = item[GetString(2352)].ToString();
                    var itemName = item[GetString(2362)].ToString();
                    var itemCount = item[GetString(2374)].ToString();
                    var itemMaxCount = item[GetString(2396)].ToString();
                    var idic = new Dictionary<string, string>() {
                        { GetString(2352), MediaId },
                        { GetString(2374), itemCount },
                        { GetString(2396), itemMaxCount },
                        { GetString(2362), itemName }
                    };
                    dicretobj.Add(itemIndex.ToString(), idic);
                    itemIndex--;
                }
            }

            return dicretobj;
        }

        /// <summary>
        /// 获取收藏夹视频列表
        /// </summary>
        /// <param name="FidArry">收藏夹列表</param>
        /// <param name="InputCode">选择Index</param>
        /// <param name="filter">过滤无效视频</param>
        /// <returns></returns>
        public static Dictionary<string, Dictionary<string, string>> GetFolderVideo(Dictionary<string, Dictionary<string, string>> FidArry, string InputCode, bool filter = false)
        {
            // InputCode must be numeric, or Convert.ToInt32 throws. It is compared with the entry
            // count, which includes the Mid entry. Example: with three folders the count is 4, so
            // codes 1 to 3 pass and 4 returns null.
            if (Convert.ToInt32(InputCode) >= FidArry.Count)
            {
                return null;
            }
            var MediaId = FidArry[InputCode][GetString(2352)];
            // The page count is the item count divided by 30, rounded up. Example: 65 items give
            // 65 / 30 = 2, plus one for the remainder of 5, so 3 pages. An empty folder gives no
            // pages and an empty result.
            var pageCount = Convert.ToInt32(FidArry[InputCode][GetString(2374)]) / 30;
            if (Convert.ToInt32(FidArry[InputCode][GetString(2374)]) % 30 > 0)//进一法计算页数
            {
                pageCount++;
            }
            var itemIndex = 1;
            var dicretobj = new Dictionary<string, Dictionary<string, string>>();
            // Pages are requested from the last back to the first, while itemIndex keeps rising
            // across pages, so keys follow the fetch order.
            while (pageCount > 0)
            {
                var apistring = string.Format(GetString(2418), new object[] { Common.PublicConfig.HttpProt, FidArry[GetString(2300)][GetString(2312)], MediaId, pageCount });
                var reobj = Common.NewC.GET_HTTP(apistring, Common.PublicConfig.BilibiliCookie, false);
                var jsonobjs = Common.JsonToDictionary.JSONToObject<Dictionary<string, object>>(reobj);
                if (jsonobjs[GetString(2322)].ToString() == GetString(2334))
                {
                    var Data = jsonobjs[GetString(2340)] as Dictionary<string, object>;
                    var Itemlist = Data[GetString(2640)] as ArrayList;
                    foreach (Dictionary<string, object> item in Itemlist)
                    {
                        var bvid = item[GetString(2660)].ToString();
                        var aid = item[GetString(2670)].ToString();
                        var Title = item[GetString(1076)].ToString();
                        var attr = item[GetString(2686)].ToString();
                        var upper = item[GetString(2700)] as Dictionary<string, object>;
                        var idic = new Dictionary<string, string>() { { GetString(2660), bvid },
                        { GetString(2670), aid } ,
                        { GetString(1076), Title } ,
                        { GetString(2686), attr } ,
                        { GetString(2714), upper[GetString(2714)].ToString()}
                    };
                        // With filter on, only items whose attribute is 0 are kept, but itemIndex
                        // still advances for dropped items. Keys can therefore skip numbers: if
                        // item 2 is dropped, the keys are "1" and "3".
                        if (filter)
                        {
                            if (Convert.ToInt32(attr) == 0)//有效视频
                            {
                                dicretobj.Add(itemIndex.ToString(), idic);
                            }
                        }
                        else
                        {
                            dicretobj.Add(itemIndex.ToString(), idic);
                        }
                        itemIndex++;
                    }
                }
                pageCount--;
            }
            return dicretobj;
        }

        /// <summary>
        /// 获取用户投稿列表/我的视频
        /// </summary>
        /// <param name="Mid"></param>
        /// <returns></returns>
        public static Dictionary<string, Dictionary<string, string>> GetUpVideoList(int Mid = -1)
        {
            // As in GetFolderList, a negative Mid is replaced by the Mid of a new BiliUserInfo.
            if (Mid < 0)
            {
                var usermodel = new Mode.BiliUserInfo();
                Mid = usermodel.Mid;
            }
            var totalCount = 0;
            var pageCount = 0;
            // The first request only reads the totals, and its page count drives the loop below. A
            // failed status leaves pageCount at 0, so the result is empty.
            var apistring = string.Format(GetString(2724), Common.PublicConfig.HttpProt, Mid);
            var reobj = Common.NewC.GET_HTTP(apistring, Common.PublicConfig.BilibiliCookie, false);
            var jsonobjs = Common.JsonToDictionary.JSONToObject<Dictionary<string, object>>(reobj);
            if (jsonobjs[GetString(2944)].ToString() == GetString(2960))
            {
                var Data = jsonobjs[GetString(2340)] as Dictionary<string, object>;
                totalCount = Convert.ToInt32(Data[GetString(2972)]);
                pageCount = Convert.ToInt32(Data[GetString(2986)]);
            }
            var itemIndex = 1;
            var dicretobj = new Dictionary<string, Dictionary<string, string>>();
            // Pages are fetched from the highest number down to 1. Every item gets the next
            // ascending key and holds its id, title and cover.
            while (pageCount > 0)
            {
                apistring = string.Format(GetString(3000), Common.PublicConfig.HttpProt, Mid, pageCount);
                reobj = Common.NewC.GET_HTTP(apistring, Common.PublicConfig.BilibiliCookie, false);
                jsonobjs = Common.JsonToDictionary.JSONToObject<Dictionary<string, object>>(reobj);
                if (jsonobjs[GetString(2944)].ToString() == GetString(2960))
                {
                    var Data = jsonobjs[GetString(2340)] as Dictionary<string, object>;
                    var Itemlist = Data[GetString(3224)] as ArrayList;
                    foreach (Dictionary<string, object> item in Itemlist)
                    {
                        var bvid = item[GetString(2660)].ToString();
                        var Title = item[GetString(1076)].ToString();
                        var coverimg = item[GetString(3238)].ToString();
                        var idic = new Dictionary<string, string>() {
                        { GetString(2660), bvid },
                        { GetString(1076), Title } ,
                        { GetString(3238), coverimg }
                    };
                        dicretobj.Add(itemIndex.ToString(), idic);
                        itemIndex++;
                    }
                }
                pageCount--;
            }
            return dicretobj;
        }

        #region BangumiTools

        /// <summary>
        /// 剧集id转换为番剧的ID
        /// </summary>
        /// <param name="EpID">剧集ID</param>
        /// <param name="typeCode">检测结果类型</param>
        /// <returns>番剧ID</returns>
        public static int EpToAnimeID(int EpID, out Mode.CheckResult.CheckType typeCode)
        {
            // The type defaults to the episode type. Once the first pattern fails it switches to
            // the media type and stays there, even if a later pattern matches.
            typeCode = Mode.CheckResult.CheckType.iBilibiliEp;
            string url = string.Format(GetString(3254), EpID, Common.PublicConfig.HttpProt);
            string html = Common.NewC.GET_HTTP(url, Common.PublicConfig.BilibiliCookie, false);
            // Returns -1 for an empty page and -2 when none of the five patterns match. Otherwise
            // group 1 of the first match of the first matching pattern is the ID.
            if (html == string.Empty)
            {
                return -1;
            }
            MatchCollection matchAnime = Regex.Matches(html, GetString(3340));
            if (matchAnime.Count == 0)
            {
                matchAnime = Regex.Matches(html, GetString(3368));
                typeCode = Mode.CheckResult.CheckType.iBilibiliMD;
            }
            if (matchAnime.Count == 0)
            {
                matchAnime = Regex.Matches(html, GetString(3416));
            }
            if (matchAnime.Count == 0)
            {
                matchAnime = Regex.Matches(html, GetString(3446));
            }
            if (matchAnime.Count == 0)
            {
                matchAnime = Regex.Matches(html, GetString(3476));
            }
            if (matchAnime.Count == 0)
            {
                return -2;
            }
            return Convert.ToInt32(matchAnime[0].Groups[1].Value);
        }

        /// <summary>
        ///     获取番剧信息
        /// </summary>
        /// <param name="AnimeID">AnimeID</param>
        /// <returns>返回番剧信息</returns>
        private static Dictionary<string, object> GetAnimeJSON(int AnimeID, Mode.CheckResult.CheckType CRType)
        {
            // The URL carries the Unix time. A reply that lacks the expected marker or is blank
            // falls back to GetBangumiMediaInfo, which may return null.
            var url = string.Format(GetString(3516), AnimeID, Common.NewC.ConvertDateTimeInt(DateTime.Now), Common.PublicConfig.HttpProt);
            var result = Common.NewC.GET_HTTP(url, "", false);
            if (!result.Contains(GetString(3714)) || result.Trim() == string.Empty)
            {
                return GetBangumiMediaInfo(AnimeID, CRType);
            }
            else
            {
                // A fixed wrapper text is removed and one substring replaced before the reply is
                // parsed as JSON. The inner object under the result key is returned.
                result = result.Replace(GetString(3734), "").Replace(GetString(3776), GetString(3788));
                return (Dictionary<string, object>)Common.JsonToDictionary.JSONToObject<Dictionary<string, object>>(result)[GetString(3796)];
            }
        }

        /// <summary>
        ///     输入番剧ID获取DownPInfo
        /// </summary>
        /// <param name="AnimeID">番剧ID</param>
        /// <returns>视频DownpInfo</returns>
        public static Mode.BiliSP GetAnimeDownString(int AnimeID, Mode.CheckResult.CheckType CRType)
        {
            Mode.BiliSP result;
            try
            {
                // A null from GetAnimeJSON is returned as null. Every other failure in this method
                // is rethrown to the caller.
                var Anime = GetAnimeJSON(AnimeID, CRType);
                if (Anime == null)
                {
                    return null;
                }

                var sp = new Mode.BiliSP();
                sp.SpID = AnimeID;
                sp.Title = Common.NewC.GetDicValue(Anime, GetString(1076)).ToString();
                sp.Cover = Common.NewC.GetDicValue(Anime, GetString(3812)).ToString();
                sp.Description = Common.NewC.GetDicValue(Anime, GetString(3826)).ToString()
                    .Replace(GetString(3846), "")
                    .Replace(GetString(3854), "")
                    .Replace(GetString(3860), "");
                // IsFinish and IsStared default to 0 when their keys are absent, and Weekday
                // defaults to 0 when its text is empty.
                sp.IsFinish = Anime.ContainsKey(GetString(3866)) ? Convert.ToInt32(Anime[GetString(3866)]) : 0;
                sp.IsStared = Anime.ContainsKey(GetString(3888)) ? Convert.ToInt32(Anime[GetString(3888)]) : 0;
                sp.Weekday = Common.NewC.GetDicValue(Anime, GetString(3912)).ToString() == "" ? 0 : Convert.ToInt32(Common.NewC.GetDicValue(Anime, GetString(3912)));
                sp.CreateTime = Common.NewC.GetDicValue(Anime, GetString(3930)).ToString();
                // Season and Episodes are kept only when they were parsed as ArrayList; any other
                // shape becomes null. Episodes is indexed directly, so a missing key throws and is
                // rethrown below.
                sp.Season = !Anime.ContainsKey(GetString(3950))
                    ? null
                    : Anime[GetString(3950)] != null && Anime[GetString(3950)].GetType() == typeof(ArrayList)
                        ? (ArrayList)Anime[GetString(3950)]
                        : null;
                sp.Episodes = Anime[GetString(954)] != null && Anime[GetString(954)].GetType() == typeof(ArrayList)
                    ? (ArrayList)Anime[GetString(954)]
                    : null;
                // An empty title falls back to the key that GetBangumiMediaInfo copies the title
                // into, so replies from the media-page route still supply a title.
                if (sp.Title == "")
                {
                    sp.Title = Common.NewC.GetDicValue(Anime, GetString(1046)).ToString();
                }
                sp.Provinces = Common.NewC.GetProvinces(sp.Title);
                result = BuildBiliSPObject(sp);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }

        /// <summary>
        ///     补全剧集CID
        /// </summary>
        /// <param name="sp">番剧信息</param>
        /// <returns>番剧信息</returns>
        private static Mode.BiliSP BuildBiliSPObject(Mode.BiliSP sp)
        {
            // One list request covers the whole season. It is parsed once, before the loop, and
            // searched for every episode that lacks a CID.
            var url = string.Format(GetString(3968), Common.PublicConfig.HttpProt, sp.SpID);
            var json = Common.NewC.GET_HTTP(url, "", false);
            var data = Common.JsonToDictionary.JSONToObject<Dictionary<string, object>>(json);
            for (int i = 0; i < sp.Episodes.Count; i++)
            {
                var episode = sp.Episodes[i] as Dictionary<string, object>;
                // Episodes from the two sources use different key names for the same data. These
                // two copies give every episode the keys that the rest of the loop and
                // FindEpisodeCid read.
                if (!episode.ContainsKey(GetString(4092)) && episode.ContainsKey(GetString(2660)))
                {
                    episode.Add(GetString(4092), episode[GetString(2660)]);
                }
                if (!episode.ContainsKey(GetString(4106)) && episode.ContainsKey(GetString(4130)))
                {
                    episode.Add(GetString(4106), episode[GetString(4130)]);
                }
                // Episodes that already have a positive CID are skipped, so their titles stay
                // untouched.
                if (episode.ContainsKey(GetString(4144)) && Convert.ToInt64(episode[GetString(4144)]) > 0L)
                {
                    continue;
                }
                // Only episodes without a CID have their title rewritten with the combined
                // template. This happens before the lookup, so it applies even when no CID is
                // found.
                episode[GetString(974)] = string.Format(GetString(1028), episode[GetString(1014)], episode[GetString(974)]);
                // The episode index is compared as text. A miss yields 0, which is still stored,
                // so the CID key always exists afterwards.
                int cid = FindEpisodeCid(data, episode[GetString(4106)].ToString());
                if (episode.ContainsKey(GetString(4144)))
                {
                    episode[GetString(4144)] = cid;
                }
                else
                {
                    episode.Add(GetString(4144), cid);
                }
            }
            return sp;
        }

        /// <summary>
        /// Linear search over the season list; the first entry whose index text is equal wins, and
        /// 0 means not found. A missing list or key throws to the caller.
        /// </summary>
        private static int FindEpisodeCid(Dictionary<string, object> data, string index)
        {
            foreach (Dictionary<string, object> episode in (ArrayList)data[GetString(3796)])
            {
                if (episode[GetString(4106)].ToString() == index)
                {
                    return Convert.ToInt32(episode[GetString(4144)]);
                }
            }
            return 0;
        }

        /// <summary>
        ///     已知Av查询番剧CID
        /// </summary>
        /// <param name="Av">Av号</param>
        /// <returns>成功返回结果/失败返回0</returns>
        public static int GetAnimeCIDForAv(int Av)
        {
            try
            {
                if (AnimeCidCache.ContainsKey(Av))
                {
                    return AnimeCidCache[Av];
                }
                // First request: the video page, where a fixed text is removed and the media ID is
                // cut from between two markers. A second request then fetches the media info with
                // the Unix time, and its JSON section is cut out between two more markers.
                var info = string.Format(GetString(418), Common.PublicConfig.HttpProt, Av);
                var html = Common.NewC.GET_HTTP(info, Common.PublicConfig.BilibiliCookie, false);
                html = html.Replace(GetString(5576), "");
                var mediaText = Common.NewC.GetString(html, GetString(5582), GetString(5608), false, 0);

                int mediaID;
                if (!string.IsNullOrEmpty(mediaText))
                {
                    mediaID = Convert.ToInt32(mediaText);
                }
                else
                {
                    // A page without a media ID returns 0 without making the second request.
                    return 0;
                }
                info = string.Format(GetString(5616), Common.PublicConfig.HttpProt, mediaID, Common.NewC.ConvertDateTimeInt(DateTime.Now));
                html = Common.NewC.GET_HTTP(info, Common.PublicConfig.BilibiliCookie, false);
                html = Common.NewC.GetString(html, GetString(5814), GetString(5854), false, 0);
                var jsonObjects = Common.JsonToDictionary.JSONToObject<Dictionary<string, object>>(html);
                var mediaInfo = jsonObjects[GetString(3796)] as Dictionary<string, object>;
                var episodes = mediaInfo[GetString(954)] as ArrayList;
                // The first episode whose Av field equals this Av supplies the CID. No match, or
                // any exception along the way, returns 0.
                foreach (Dictionary<string, object> epModel in episodes)
                {
                    if (epModel[GetString(4092)].ToString() != Av.ToString()) continue;
                    return Convert.ToInt32(epModel[GetString(4144)]);
                }
            }
            catch
            {
            }

            return 0;
        }

        /// <summary>
        ///     通过AnimeID与EpisodeID获取CID
        /// </summary>
        /// <param name="AnimeID">番剧ID</param>
        /// <param name="EpisodeID">剧集ID</param>
        /// <returns>成功返回CID/失败返回0</returns>
        public static int GetAnimeCIDForAnimeIDAndEpisodeID(int AnimeID, int EpisodeID)
        {
            // Allows up to four attempts: after a failure, the retry runs while i++ < 3 holds,
            // which is true for i = 0, 1 and 2. Each retry sleeps one second first, so about three
            // seconds are spent waiting before 0 is returned. A successful request with no
            // matching episode returns 0 at once, without retrying.
            var i = 0;
            while (true)
            {
                try
                {
                    var urlBangumiList = string.Format(GetString(3968), Common.PublicConfig.HttpProt, AnimeID);
                    var result = Common.NewC.GET_HTTP(urlBangumiList, Common.PublicConfig.BilibiliCookie, false);
                    var a = Common.JsonToDictionary.JSONToObject<Dictionary<string, object>>(result);
                    foreach (Dictionary<string, object> ep in (ArrayList)a[GetString(3796)])
                    {
                        if (ep[GetString(4106)].ToString() != EpisodeID.ToString()) continue;
                        return Convert.ToInt32(ep[GetString(4144)]);
                    }
                    return 0;
                }
                catch
                {
                    if (i++ < 3)
                    {
                        Thread.Sleep(1000);
                        continue;
                    }
                    return 0;
                }
            }
        }

        #endregion

        /// <summary>
        /// Scrapes the ID from between two markers on the page. Any failure gives 0, including an
        /// empty extract, which Convert.ToInt32 rejects.
        /// </summary>
        public static int GetAvForMovieID(int MovieID)
        {
            int result;
            try
            {
                var html = Common.NewC.GET_HTTP(string.Format(GetString(4154), Common.PublicConfig.HttpProt, MovieID), "", false);
                result = Convert.ToInt32(Common.NewC.GetString(html, GetString(4230), GetString(4244), false, 0));
            }
            catch
            {
                result = 0;
            }
            return result;
        }

        #region 下载

        /// <summary>
        /// Writes or overwrites the tag for a CID in the shared Common.PublicVar.ParseType map,
        /// which keeps it across GetDownInfo calls.
        /// </summary>
        private static void StoreParseType(int cid, string value)
        {
            if (Common.PublicVar.ParseType.ContainsKey(cid))
            {
                Common.PublicVar.ParseType[cid] = value;
            }
            else
            {
                Common.PublicVar.ParseType.Add(cid, value);
            }
        }

        /// <summary>
        /// Unknown CIDs get the default tag. None of GetDownInfo's skip checks matches it, so all
        /// stages stay eligible.
        /// </summary>
        private static string GetParseTypeName(int cid)
        {
            if (Common.PublicVar.ParseType.ContainsKey(cid))
            {
                return Common.PublicVar.ParseType[cid];
            }
            return GetString(1896);
        }

        #region Private

        /// <summary>
        /// MP4 requests always use one fixed quality. Otherwise the higher value needs both a VIP
        /// status of 1 and the _1080P setting. UserInfo must hold a BiliUserInfo, or the cast
        /// throws.
        /// </summary>
        private static string GetDefaultQuality(bool isMp4)
        {
            if (isMp4)
            {
                return GetString(4416);
            }
            return ((Mode.BiliUserInfo)Common.PublicVar.UserInfo).VipStatus == 1 && Common.PublicConfig._1080P
                ? GetString(4406)
                : GetString(4398);
        }

        /// <summary> 获取视频下载链接 - 播放请求URL</summary>
        /// <param name="av">AV号</param>
        /// <param name="cid">CID</param>
        /// <param name="quality">清晰度</param>
        /// <param name="isMp4">视频类型为MP4</param>
        /// <returns>请求URL</returns>
        private static string BuildPlayUrl(int av, int cid, int quality, bool isMp4 = true)
        {
            // -1 means no preference and becomes 80.
            if (quality == -1)
            {
                quality = 80;
            }
            // The last template argument is the MD5 of today's short date string. It changes daily
            // and follows the current culture's date format.
            return Common.PublicConfig.HttpProt + string.Format(GetString(4868), new object[]
            {
                av, cid, quality, Common.NewC.Get_MD5(DateTime.Now.ToShortDateString(), false)
            });
        }

        /// <summary> 获取视频下载链接 - 客户端请求URL</summary>
        /// <param name="cid">CID</param>
        /// <param name="quality">清晰度</param>
        /// <param name="isMp4">视频类型为MP4</param>
        /// <returns>请求URL</returns>
        private static string BuildAppPlayUrl(int cid, int quality, bool isMp4 = true)
        {
            // The signing secret is stored encrypted and is decrypted with a key from the table
            // only when the signature is computed.
            string encryptedSecret = GetString(5082);
            IDictionary<string, string> paramN = new Dictionary<string, string>
            {
                { GetString(4368), GetString(4384) },
                { GetString(4730), GetString(1854) }
            };
            paramN.Add(GetString(4454), Common.NewC.ConvertDateTimeInt(DateTime.Now).ToString());
            paramN.Add(GetString(4144), cid.ToString());
            // Both quality parameters always carry the same value: either the default from
            // GetDefaultQuality or the caller's number.
            if (quality == -1)
            {
                paramN.Add(GetString(4390), GetDefaultQuality(isMp4));
                paramN.Add(GetString(4424), GetDefaultQuality(isMp4));
            }
            else
            {
                paramN.Add(GetString(4390), quality.ToString());
                paramN.Add(GetString(4424), quality.ToString());
            }
            StringBuilder sb = new StringBuilder();
            // Parameters are sorted by key with the default string comparer, so the query and the
            // signature computed over it share one order. Each pair is followed by the separator.
            foreach (KeyValuePair<string, string> kvp in paramN.OrderBy(w => w.Key))
            {
                sb.Append(kvp.Key + GetString(4462) + kvp.Value + GetString(1840));
            }
            // Drops the trailing separator. The dictionary holds at least five entries here, so
            // the length is always positive.
            var query = sb.ToString().Substring(0, sb.Length - 1);
            // The signature is the lowercase MD5 of the UTF-8 query followed by the decrypted
            // secret. It is appended after the sign marker.
            var sign = ComputeMd5Text(Encoding.UTF8.GetBytes(query + Common.NewC.Decrypt(encryptedSecret, GetString(4468)))).ToLower();
            return Common.PublicConfig.HttpProt + GetString(5198) + query + GetString(4570) + sign;
        }

        /// <summary> 获取视频下载链接 - 备用请求URL</summary>
        /// <param name="cid">CID</param>
        /// <param name="quality">清晰度</param>
        /// <param name="isMp4">视频类型为MP4</param>
        /// <returns>请求URL</returns>
        private static string BuildFallbackPlayUrl(int cid, int quality, bool isMp4 = true)
        {
            // Uses the same parameter set, sorting and signing as BuildWebPlayUrl, differing only
            // in one parameter value and the base path. The parameter with an empty value is still
            // included in the query and in the signed text.
            string appKey = GetString(4586);
            string appSecret = GetString(4622);
            IDictionary<string, string> paramN = new Dictionary<string, string>
            {
                { GetString(4690), appKey },
                { GetString(4144), cid.ToString() },
                { GetString(4706), GetString(4720) },
                { GetString(4730), GetString(1854) },
                { GetString(4746), GetString(4772) },
                { GetString(4778), "" }
            };
            if (quality == -1)
            {
                paramN.Add(GetString(4390), GetDefaultQuality(isMp4));
                paramN.Add(GetString(4424), GetDefaultQuality(isMp4));
            }
            else
            {
                paramN.Add(GetString(4390), quality.ToString());
                paramN.Add(GetString(4424), quality.ToString());
            }
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> k in paramN.OrderBy(w => w.Key))
            {
                sb.Append(k.Key + GetString(4462) + k.Value + GetString(1840));
            }
            var query = sb.ToString().Substring(0, sb.Length - 1);
            var sign = ComputeMd5Text(Encoding.UTF8.GetBytes(query + appSecret)).ToLower();
            return Common.PublicConfig.HttpProt + GetString(4790) + query + GetString(4570) + sign;
        }

        /// <summary> 获取视频下载链接 - 网页请求URL</summary>
        /// <param name="cid">CID</param>
        /// <param name="quality">清晰度</param>
        /// <param name="isMp4">视频类型为MP4</param>
        /// <returns>请求URL</returns>
        private static string BuildWebPlayUrl(int cid, int quality, bool isMp4 = true)
        {
            // Same scheme as the fallback URL, but with the web tag as a parameter value and the
            // web base path. GetDownInfo sends this request without the cookie.
            string appKey = GetString(4586);
            string appSecret = GetString(4622);
            IDictionary<string, string> paramN = new Dictionary<string, string>
            {
                { GetString(4690), appKey },
                { GetString(4144), cid.ToString() },
                { GetString(4706), GetString(4720) },
                { GetString(4730), GetString(1872) },
                { GetString(4746), GetString(4772) },
                { GetString(4778), "" }
            };
            if (quality == -1)
            {
                paramN.Add(GetString(4390), GetDefaultQuality(isMp4));
                paramN.Add(GetString(4424), GetDefaultQuality(isMp4));
            }
            else
            {
                paramN.Add(GetString(4390), quality.ToString());
                paramN.Add(GetString(4424), quality.ToString());
            }
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> k in paramN.OrderBy(w => w.Key))
            {
                sb.Append(k.Key + GetString(4462) + k.Value + GetString(1840));
            }
            var query = sb.ToString().Substring(0, sb.Length - 1);
            var sign = ComputeMd5Text(Encoding.UTF8.GetBytes(query + appSecret)).ToLower();
            return Common.PublicConfig.HttpProt + GetString(5296) + query + GetString(4570) + sign;
        }

        /// <summary>
        /// MD5加密
        /// </summary>
        /// <param name="o">将要加密的数据</param>
        /// <returns>返回一个MD5</returns>
        private static string ComputeMd5Text(byte[] o)
        {
            // Each hash byte is formatted with the table's format string and appended in order.
            // All callers lowercase the result.
            var s = "";
            var u = MD5.Create();
            var v = u.ComputeHash(o);
            for (int i = 0; i < v.Length; i++)
            {
                s = s + v[i].ToString(GetString(5568));
            }
            return s;
        }

        #endregion

        #region 登录

        /// <summary>
        ///     登录
        /// </summary>
        /// <param name="Username"></param>
        /// <param name="Password"></param>
        /// <param name="Code"></param>
        /// <returns></returns>
        public static string Login(string Username, string Password, string Code)
        {
            // Delegates to Dal.bi.Login.LoginBilibili and always returns an empty string, so this
            // return value carries no login outcome.
            Dal.bi.Login.LoginBilibili(Username, Password, Code);
            return "";
        }

        #endregion

        #endregion
    }
}
