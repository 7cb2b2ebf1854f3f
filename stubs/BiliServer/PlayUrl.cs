// Stand-in server (see Server.cs): the four play-url requests and their answers (durl lists, DASH streams).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace BiliServer
{
    public partial class Server
    {
        private static string SignedQuery(HttpListenerContext context, string secret)
        {
            string query = context.Request.Url.Query.TrimStart('?');
            int signAt = query.IndexOf("&sign=");
            return signAt >= 0 && query.Substring(signAt + 6) == Md5(query.Substring(0, signAt) + secret) ? query : null;
        }

        private Part ServedPart(HttpListenerContext context, string kind)
        {
            Part part = FindPart(Int(context.Request.QueryString["cid"]));
            return part != null && (part.Kinds.Count == 0 || part.Kinds.Contains(kind)) ? part : null;
        }

        private static int Quality(HttpListenerContext context, Part part)
        {
            int qn = Int(context.Request.QueryString["qn"]);
            return part.Qualities.Contains(qn) ? qn : part.Qualities[0];
        }

        private long MediaSize(string name)
        {
            return Catalogue.Media.TryGetValue(name, out string path) && File.Exists(path) ? new FileInfo(path).Length : 0;
        }

        // the app's own play-url service: JSON durl, or DASH for a DASH part; key = MD5 of today's date
        private string PlayUrl(HttpListenerContext context, Match match)
        {
            if (context.Request.QueryString["key"] != Md5(DateTime.Now.ToShortDateString()))
            {
                return Json(new { code = -3, message = "key error" });
            }
            Part part = ServedPart(context, "default");
            if (part == null || (part.DashVideo == null && part.Media.Count == 0))
            {
                return Json(new { code = -404, message = "啥都木有" });
            }
            int quality = Quality(context, part);
            if (part.DashVideo != null)
            {
                return Json(new
                {
                    code = 0,
                    data = new
                    {
                        quality,
                        accept_quality = part.Qualities,
                        dash = new
                        {
                            video = part.Qualities.Select(q => new { id = q, base_url = MediaUrl(part.DashVideo), backup_url = new[] { MediaUrl(part.DashVideo) + "?backup=1" }, codecs = "avc1" }),
                            audio = new[] { new { id = 30280, base_url = MediaUrl(part.DashAudio), backup_url = new[] { MediaUrl(part.DashAudio) + "?backup=1" } } },
                            dolby = new { type = 0 }
                        }
                    }
                });
            }
            return Json(new
            {
                code = 0,
                data = new
                {
                    quality,
                    accept_quality = part.Qualities,
                    durl = part.Media.Select((m, i) => new { order = i + 1, length = part.Length, size = MediaSize(m), ahead = "", vhead = "", url = MediaUrl(m), backup_url = new[] { MediaUrl(m) + "?backup=1" } })
                }
            });
        }

        // the app, web and fallback requests: signed, XML durl (otype=xml)
        private string XmlPlayUrl(HttpListenerContext context, string kind, string secret)
        {
            if (SignedQuery(context, secret) == null)
            {
                return "<?xml version=\"1.0\" encoding=\"UTF-8\"?><video><result>error</result><message>sign error</message></video>";
            }
            Part part = ServedPart(context, kind);
            if (part == null || part.Media.Count == 0)
            {
                return "<?xml version=\"1.0\" encoding=\"UTF-8\"?><video><result>error</result><message>no such cid</message></video>";
            }
            StringBuilder xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<video><result>suee</result><format>flv</format>");
            xml.Append("<accept_quality>" + string.Join(",", part.Qualities) + "</accept_quality><quality>" + Quality(context, part) + "</quality>\n");
            for (int i = 0; i < part.Media.Count; i++)
            {
                string url = MediaUrl(part.Media[i]);
                xml.Append("<durl>\n<order>" + (i + 1) + "</order><length>" + part.Length + "</length><size>" + MediaSize(part.Media[i]) + "</size>"
                    + "<url><![CDATA[" + url + "]]></url><backup_url><url><![CDATA[" + url + "?backup=1]]></url></backup_url></durl>\n");
            }
            return xml.Append("</video>").ToString();
        }

        private string AppPlayUrl(HttpListenerContext context, Match match)
        {
            return XmlPlayUrl(context, "android", Catalogue.AppSecret);
        }

        private string WebPlayUrl(HttpListenerContext context, Match match)
        {
            return XmlPlayUrl(context, "html5", Catalogue.WebSecret);
        }

        private string FallbackPlayUrl(HttpListenerContext context, Match match)
        {
            return XmlPlayUrl(context, "bak", Catalogue.WebSecret);
        }
    }
}
