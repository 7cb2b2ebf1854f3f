// Stand-in server (see Server.cs): bangumi (series and episodes) and movie pages.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace BiliServer
{
    public partial class Server
    {
        private static Dictionary<string, object> SeriesInfo(Series series)
        {
            return new Dictionary<string, object>
            {
                { "season_id", series.SeasonId }, { "media_id", series.MediaId }, { "title", series.Title }, { "cover", series.Cover },
                { "evaluate", series.Evaluate }, { "is_finish", series.IsFinish }, { "is_started", series.IsStarted },
                { "weekday", series.Weekday }, { "pub_time", series.PubTime }, { "seasons", new object[0] }
            };
        }

        // the episode page: its __INITIAL_STATE__ names the series (ssId), or an area-limit notice
        private string EpisodePage(HttpListenerContext context, Match match)
        {
            int ep = Int(match.Groups[1].Value);
            Series series = Catalogue.Series.FirstOrDefault(s => s.Episodes.Any(e => e.EpisodeId == ep));
            if (series == null)
            {
                return null;
            }
            if (series.AreaLimit)
            {
                return "<html><body><div class=\"error-text\">抱歉您所在地区不可观看！</div></body></html>";
            }
            return "<html><body><script>window.__INITIAL_STATE__=" + Json(new { epInfo = new { ep_id = ep }, ssId = series.SeasonId, mediaInfo = new { media_id = series.MediaId } })
                + ";(function(){}());</script></body></html>";
        }

        // the season JSONP: episodes with av_id, episode_id, index, index_title and cid (left out where the catalogue says)
        private string SeasonJsonp(HttpListenerContext context, Match match)
        {
            Series series = FindSeason(Int(match.Groups[1].Value));
            if (series == null || series.NoSeasonJson)
            {
                return null;
            }
            Dictionary<string, object> result = SeriesInfo(series);
            result["episodes"] = series.Episodes.Select(e =>
            {
                Dictionary<string, object> episode = new Dictionary<string, object> { { "av_id", e.Av.ToString() }, { "episode_id", e.EpisodeId }, { "index", e.Index }, { "index_title", e.IndexTitle } };
                if (!e.NoCidInSeason)
                {
                    episode["cid"] = e.Cid;
                }
                return episode;
            });
            return context.Request.QueryString["callback"] + "(" + Json(new { code = 0, message = "success", result }) + ");";
        }

        // the episode list with cids
        private string EpisodeList(HttpListenerContext context, Match match)
        {
            Series series = FindSeason(Int(context.Request.QueryString["season_id"]));
            if (series == null)
            {
                return Json(new { code = -404, message = "啥都木有", result = new object[0] });
            }
            return Json(new { code = 0, result = series.Episodes.Select(e => new { episode_id = e.EpisodeId, cid = e.Cid, index = e.Index, av_id = e.Av.ToString() }) });
        }

        // the season page links to its media page
        private string SeasonPage(HttpListenerContext context, Match match)
        {
            Series series = FindSeason(Int(match.Groups[1].Value));
            return series == null ? null : "<html><body><a class=\"media-title\" href=\"//www.bilibili.com/bangumi/media/md" + series.MediaId + "/\">" + WebUtility.HtmlEncode(series.Title) + "</a></body></html>";
        }

        // the media page: __INITIAL_STATE__ with mediaInfo and its episodes (aid, ep_id, cid)
        private string MediaPage(HttpListenerContext context, Match match)
        {
            Series series = Catalogue.Series.FirstOrDefault(s => s.MediaId == Int(match.Groups[1].Value));
            if (series == null)
            {
                return null;
            }
            Dictionary<string, object> mediaInfo = SeriesInfo(series);
            mediaInfo["episodes"] = series.Episodes.Select(e => new { aid = e.Av, ep_id = e.EpisodeId, cid = e.Cid, index = e.Index, index_title = e.IndexTitle });
            return "<html><body><script>window.__INITIAL_STATE__=" + Json(new { mediaInfo }) + ";(function(){}());</script></body></html>";
        }

        // the media API (JSONP): the episodes of a media id with av_id, episode_id and cid
        private string MediaApi(HttpListenerContext context, Match match)
        {
            Series series = Catalogue.Series.FirstOrDefault(s => s.MediaId == Int(context.Request.QueryString["media_id"]));
            if (series == null)
            {
                return null;
            }
            var result = new { media_id = series.MediaId, episodes = series.Episodes.Select(e => new { av_id = e.Av.ToString(), episode_id = e.EpisodeId, cid = e.Cid }) };
            return context.Request.QueryString["callback"] + "(" + Json(new { code = 0, result }) + ");";
        }

        private string MoviePage(HttpListenerContext context, Match match)
        {
            return Catalogue.Movies.TryGetValue(Int(match.Groups[1].Value), out int av) ? "<html><body><div id=\"movie_player\" aid=\"" + av + "\"></div></body></html>" : null;
        }
    }
}
