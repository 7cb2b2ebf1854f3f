// Stand-in server (see Server.cs): plain sign-in (name and password against the catalogue, a session cookie),
// the account endpoints that recognise that cookie, favourite folders and uploads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace BiliServer
{
    public partial class Server
    {
        /// <summary>SESSDATA -> mid</summary>
        private readonly Dictionary<string, int> Sessions = new Dictionary<string, int>();

        private User SignedInUser(HttpListenerContext context)
        {
            Match session = Regex.Match(context.Request.Headers["Cookie"] ?? "", @"SESSDATA=([^;\s]+)");
            lock (Sessions)
            {
                return session.Success && Sessions.TryGetValue(session.Groups[1].Value, out int mid) ? FindUser(mid) : null;
            }
        }

        private string SignIn(HttpListenerContext context, Match match)
        {
            var form = Form(context);
            User user = Catalogue.Users.FirstOrDefault(u => u.Name == form["username"] && u.Password == form["password"]);
            if (user == null)
            {
                return Json(new { code = -629, message = "账号或者密码错误" });
            }
            string session = Guid.NewGuid().ToString("N");
            lock (Sessions)
            {
                Sessions[session] = user.Mid;
            }
            return Json(new { code = 0, message = "登录成功", data = new { url = BaseUrl + "/crossDomain?DedeUserID=" + user.Mid + "&SESSDATA=" + session + "&gourl=" + BaseUrl } });
        }

        private string Nav(HttpListenerContext context, Match match)
        {
            User user = SignedInUser(context);
            if (user == null)
            {
                return Json(new { code = -101, message = "账号未登录", data = new { isLogin = false } });
            }
            return Json(new
            {
                code = 0,
                data = new { isLogin = true, mid = user.Mid, uname = user.Name, face = user.Face, score = user.Score, level_info = new { current_level = user.Level, current_min = 0, current_exp = 0 } }
            });
        }

        private string Account(HttpListenerContext context, Match match)
        {
            User user = SignedInUser(context);
            if (user == null)
            {
                return Json(new { code = -101, message = "账号未登录" });
            }
            return Json(new
            {
                code = 0,
                data = new { mid = user.Mid, bcoins = user.BCoins, vipType = user.VipType, vipStatus = user.VipStatus, vip = user.VipStatus == 1 ? "大会员" : "普通用户" }
            });
        }

        private string FavFolders(HttpListenerContext context, Match match)
        {
            User user = FindUser(Int(context.Request.QueryString["vmid"]));
            if (user == null)
            {
                return Json(new { code = -400, message = "请求错误" });
            }
            return Json(new { code = 0, data = user.Folders.Select(f => new { fid = f.Fid, name = f.Name, cur_count = f.Videos.Count, max_count = 50000 }) });
        }

        // a folder's videos, 30 a page (pn)
        private string FavVideos(HttpListenerContext context, Match match)
        {
            var query = context.Request.QueryString;
            User user = FindUser(Int(query["vmid"]));
            Folder folder = user == null ? null : user.Folders.FirstOrDefault(f => f.Fid == Int(query["fid"]));
            if (folder == null)
            {
                return Json(new { code = -400, message = "请求错误" });
            }
            var archives = folder.Videos.Skip((Int(query["pn"]) - 1) * 30).Take(30).Select(av =>
            {
                Video video = FindVideo(av);
                return video == null || video.Invalid
                    ? new { aid = av, videos = 0, title = "已失效视频", state = 9, owner = new { mid = 0, name = "" } }
                    : new { aid = av, videos = video.Parts.Count, title = video.Title, state = 0, owner = new { mid = video.Mid, name = video.Up } };
            });
            return Json(new { code = 0, data = new { archives } });
        }

        // an uploader's videos: count and pages, and each page (30 a page)
        private string Uploads(HttpListenerContext context, Match match)
        {
            var query = context.Request.QueryString;
            List<Video> videos = Catalogue.Videos.Where(v => v.Mid == Int(query["mid"])).ToList();
            var vlist = videos.Skip((Int(query["page"]) - 1) * 30).Take(30).Select(v => new { aid = v.Av, title = v.Title, pic = v.Pic });
            return Json(new { status = true, data = new { count = videos.Count, pages = (videos.Count + 29) / 30, vlist } });
        }
    }
}
