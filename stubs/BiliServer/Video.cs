// Stand-in server (see Server.cs): video details - the view API, the video page and the uploader info.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace BiliServer
{
    public partial class Server
    {
        private Video FindVideo(int av)
        {
            return Catalogue.Videos.FirstOrDefault(v => v.Av == av);
        }

        private string Face(int mid)
        {
            User user = FindUser(mid);
            return user == null ? "" : user.Face;
        }

        // view API: sign = MD5(query before &sign= + view secret)
        private string View(HttpListenerContext context, Match match)
        {
            if (SignedQuery(context, Catalogue.ViewSecret) == null)
            {
                return Json(new { code = -3, error = "invalid sign" });
            }
            Video video = FindVideo(Int(context.Request.QueryString["id"]));
            if (video == null)
            {
                return Json(new { error = "no such video", code = -404 });
            }
            switch (video.State)
            {
                case "refused":
                case "oldPage":
                    return Json(new { code = -403, error = "no perm" });
                case "needLogin":
                    return Json(new { code = -403, error = "need login" });
                case "moved":
                    return Json(new { code = -404, error = "not exists" });
            }
            Dictionary<string, object> list = new Dictionary<string, object>();
            for (int i = 0; i < video.Parts.Count; i++)
            {
                list.Add(i.ToString(), new { page = video.Parts[i].Page, part = video.Parts[i].Name, cid = video.Parts[i].Cid });
            }
            return Json(new
            {
                title = video.Title,
                description = video.Description,
                author = video.Up,
                mid = video.Mid,
                face = Face(video.Mid),
                pic = video.Pic,
                typename = video.SubSort,
                list
            });
        }

        // the video page: HTML with the meta tags, the category breadcrumb and window.__INITIAL_STATE__
        // (an "oldPage" video: the part list as <li> items instead)
        private string VideoPage(HttpListenerContext context, Match match)
        {
            Video video = FindVideo(Int(match.Groups[1].Value));
            if (video == null)
            {
                return null;
            }
            if (video.State == "moved")
            {
                return "<html><script>window.location.href=\"/video/av" + video.MovedTo + "/\";</script></html>";
            }
            if (video.State == "needLogin")
            {
                return "<html><head><title>哔哩哔哩</title></head><body><div class=\"error-text\">该视频需要登录后才能观看</div></body></html>";
            }
            string state = Json(new
            {
                aid = video.Av,
                mediaInfo = video.MediaId > 0 ? new { media_id = video.MediaId, season_type = 1 } : null,
                videoData = new
                {
                    aid = video.Av,
                    title = video.Title,
                    ctime = video.Time,
                    pic = video.Pic,
                    owner = new { mid = video.Mid, name = video.Up },
                    pages = video.Parts.Select(p => new { cid = p.Cid, page = p.Page, part = p.Name })
                }
            }).Replace("/", "\\u002F");
            string pages = video.State == "oldPage"
                ? string.Concat(video.Parts.Select(p => "<li page='" + p.Page + "' title='" + WebUtility.HtmlEncode(p.Name) + "' cid='" + p.Cid + "'>"))
                : "<script>window.__INITIAL_STATE__=" + state + ";(function(){var s=document.scripts;}());</script>";
            return "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(video.Title) + "_哔哩哔哩 (゜-゜)つロ 干杯~-bilibili</title>\n"
                + "<meta name=\"description\" content=\"" + WebUtility.HtmlEncode(video.Description) + "\"/>\n"
                + "<meta name=\"keywords\" content=\"" + WebUtility.HtmlEncode(video.Title + "," + video.Sort + "," + video.SubSort) + "\"><meta name=\"author\" content=\"" + WebUtility.HtmlEncode(video.Up) + "\"/>\n"
                + "</head><body><div class=\"crumbs\"><a class=\"crumb\" href=\"/\">主页</a> &gt; <a class=\"crumb\" href=\"/v/\">" + video.Sort + "</a> &gt; <a class=\"crumb\" href=\"/v/sub/\">" + video.SubSort + "</a></div>\n"
                + "<div class=\"up-info\"><a class=\"up-name\">" + WebUtility.HtmlEncode(video.Up) + "</a><div class=\"desc\" title=\"" + WebUtility.HtmlEncode(video.UpSign) + "\" data-v></div></div>\n"
                + pages + "</body></html>";
        }

        // uploader info (POST mid=)
        private string UpInfo(HttpListenerContext context, Match match)
        {
            User user = FindUser(Int(Form(context)["mid"]));
            if (user == null)
            {
                return Json(new { status = false, data = "用户不存在" });
            }
            return Json(new { status = true, data = new { mid = user.Mid, name = user.Name, face = user.Face } });
        }
    }
}
