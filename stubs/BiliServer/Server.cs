// Stand-in server: a small working replacement of Bilibili's web API and of the downloader's own app server,
// which cannot be reached here. One HttpListener on 127.0.0.1; every answer is computed from the catalogue
// (Catalogue.cs) and the request. Start: dotnet run --project stubs/BiliServer -- <catalogue.json> <port>
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

namespace BiliServer
{
    public partial class Server : IDisposable
    {
        public readonly Catalogue Catalogue;
        public readonly string BaseUrl;
        /// <summary>Click records posted to /api/Doc/AddAction.</summary>
        public readonly List<string> Actions = new List<string>();
        private readonly HttpListener Listener = new HttpListener();
        private readonly List<KeyValuePair<Regex, Func<HttpListenerContext, Match, string>>> Routes;

        public Server(Catalogue catalogue, int port)
        {
            Catalogue = catalogue;
            BaseUrl = "http://127.0.0.1:" + port;
            Listener.Prefixes.Add(BaseUrl + "/");
            Routes = new List<KeyValuePair<Regex, Func<HttpListenerContext, Match, string>>>();
            Route(@"^/api/Song/$", Song);
            Route(@"^/api/Doc/AddAction$", AddAction);
            Route(@"^/x/view$", View);
            Route(@"^/video/av(\d+)/$", VideoPage);
            Route(@"^/ajax/member/GetInfo$", UpInfo);
            Route(@"^/api/Video/PlayUrl$", PlayUrl);
            Route(@"^/x/playurl/app$", AppPlayUrl);
            Route(@"^/x/playurl/web$", WebPlayUrl);
            Route(@"^/playurl/fallback$", FallbackPlayUrl);
            Route(@"^/x/passport-login/web/login$", SignIn);
            Route(@"^/x/web-interface/nav$", Nav);
            Route(@"^/x/member/web/account$", Account);
            Route(@"^/x/v2/fav/folder$", FavFolders);
            Route(@"^/x/v2/fav/video$", FavVideos);
            Route(@"^/space/ajax/member/getSubmitVideos$", Uploads);
            Route(@"^/bangumi/play/ep(\d+)/$", EpisodePage);
            Route(@"^/jsonp/seasoninfo/(\d+)\.ver$", SeasonJsonp);
            Route(@"^/api/get_episode_list$", EpisodeList);
            Route(@"^/bangumi/play/ss(\d+)/$", SeasonPage);
            Route(@"^/bangumi/media/md(\d+)/$", MediaPage);
            Route(@"^/api/media/info$", MediaApi);
            Route(@"^/movie/(\d+)/$", MoviePage);
        }

        private void Route(string pattern, Func<HttpListenerContext, Match, string> handler)
        {
            Routes.Add(new KeyValuePair<Regex, Func<HttpListenerContext, Match, string>>(new Regex(pattern), handler));
        }

        public static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: BiliServer <catalogue.json> <port>");
                return;
            }
            using (Server server = new Server(Catalogue.Load(args[0]), int.Parse(args[1])))
            {
                server.Start();
                Console.WriteLine("BiliServer listening on " + server.BaseUrl);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Start()
        {
            Listener.Start();
            new Thread(() =>
            {
                while (Listener.IsListening)
                {
                    try
                    {
                        HttpListenerContext context = Listener.GetContext();
                        ThreadPool.QueueUserWorkItem(_ => Handle(context));
                    }
                    catch
                    {
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            Listener.Close();
        }

        private void Handle(HttpListenerContext context)
        {
            try
            {
                string path = context.Request.Url.AbsolutePath;
                if (path.StartsWith("/media/"))
                {
                    ServeMedia(context, path.Substring("/media/".Length));
                    return;
                }
                foreach (KeyValuePair<Regex, Func<HttpListenerContext, Match, string>> route in Routes)
                {
                    Match match = route.Key.Match(path);
                    if (match.Success)
                    {
                        string body = route.Value(context, match);
                        if (body != null)
                        {
                            Reply(context, 200, body);
                            return;
                        }
                        break;
                    }
                }
                Reply(context, 404, "<html><body>404 Not Found</body></html>");
            }
            catch (Exception e)
            {
                try
                {
                    Reply(context, 500, e.Message);
                }
                catch
                {
                }
            }
        }

        private static void Reply(HttpListenerContext context, int status, string body)
        {
            byte[] data = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = body.StartsWith("{") ? "application/json; charset=utf-8" : "text/html; charset=utf-8";
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }

        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private static string Json(object value)
        {
            return JsonSerializer.Serialize(value, JsonOptions);
        }

        private static string Md5(string text)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLower();
        }

        private static string Body(HttpListenerContext context)
        {
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private static NameValueCollection Form(HttpListenerContext context)
        {
            return HttpUtility.ParseQueryString(Body(context));
        }

        private static int Int(string text)
        {
            int.TryParse(text, out int value);
            return value;
        }

        private Part FindPart(int cid)
        {
            return Catalogue.Videos.SelectMany(v => v.Parts).FirstOrDefault(p => p.Cid == cid);
        }

        private User FindUser(int mid)
        {
            return Catalogue.Users.FirstOrDefault(u => u.Mid == mid);
        }

        private Series FindSeason(int seasonId)
        {
            return Catalogue.Series.FirstOrDefault(s => s.SeasonId == seasonId);
        }

        private string MediaUrl(string name)
        {
            return BaseUrl + "/media/" + name;
        }

        // app server: song link of a cid, key = MD5(AppID + cid + time + SK)
        private string Song(HttpListenerContext context, Match match)
        {
            NameValueCollection query = context.Request.QueryString;
            if (query["appid"] != Catalogue.AppID || query["key"] != Md5(Catalogue.AppID + query["cid"] + query["time"] + Catalogue.SK))
            {
                return Json(new { Code = 0, Msg = "签名错误", Data = "" });
            }
            Part part = FindPart(Int(query["cid"]));
            if (part == null || string.IsNullOrEmpty(part.Song))
            {
                return Json(new { Code = 0, Msg = "没有找到该音频", Data = "" });
            }
            return Json(new { Code = 1, Msg = "成功", Data = part.Song });
        }

        // app server: click record
        private string AddAction(HttpListenerContext context, Match match)
        {
            string action = Body(context);
            lock (Actions)
            {
                Actions.Add(action);
            }
            Console.WriteLine("AddAction " + action);
            return Json(new { Code = 1, Msg = "成功" });
        }

        // media files with HTTP Range (206)
        private void ServeMedia(HttpListenerContext context, string name)
        {
            if (!Catalogue.Media.TryGetValue(name, out string path) || !File.Exists(path))
            {
                Reply(context, 404, "<html><body>404 Not Found</body></html>");
                return;
            }
            byte[] data = File.ReadAllBytes(path);
            long start = 0, end = data.Length - 1;
            // A suffix range such as bytes=-500, which HTTP defines as the last 500 bytes, does
            // not match this pattern, so the whole file comes back with 200. Of a list such as
            // bytes=0-9,20-29 only the first range is served, as a single 206 body rather than a
            // multipart one.
            Match range = Regex.Match(context.Request.Headers["Range"] ?? "", @"bytes=(\d+)-(\d*)");
            HttpListenerResponse response = context.Response;
            if (range.Success)
            {
                start = long.Parse(range.Groups[1].Value);
                if (range.Groups[2].Value != "")
                {
                    end = Math.Min(end, long.Parse(range.Groups[2].Value));
                }
                if (start > end)
                {
                    response.StatusCode = 416;
                    response.Close();
                    return;
                }
                response.StatusCode = 206;
                response.AddHeader("Content-Range", "bytes " + start + "-" + end + "/" + data.Length);
            }
            response.ContentType = "video/x-flv";
            response.AddHeader("Accept-Ranges", "bytes");
            response.ContentLength64 = end - start + 1;
            try
            {
                response.OutputStream.Write(data, (int)start, (int)(end - start + 1));
                response.Close();
            }
            catch
            {
                response.Abort();
            }
        }
    }
}
