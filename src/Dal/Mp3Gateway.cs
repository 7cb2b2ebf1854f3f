/*
 * Fetches a song's address from a remote API, signing each request with an MD5 of app id, song id,
 * timestamp and secret key, and posts click records to the same host on background threads. Click
 * posting shares a process-wide list of keys already sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web;
using Mode;
using Common;

namespace Dal
{
    public static class Mp3Gateway
    {
        public static ReturnData GetMp3Url(int Cid)
        {
            try
            {
                long time = NewC.ConvertDateTimeInt(DateTime.Now);
                string key = NewC.Get_MD5(String.Format("{0}{1}{2}{3}", PublicConfig.AppID, Cid, time, PublicConfig.SK), false);
                string url = String.Format("{0}/api/Song/?cid={2}&appid={1}&time={3}&key={4}", PublicConfig.HttpProt, PublicConfig.AppID, Cid, time, key);
                string json = NewC.GET_HTTP(url, "", false);
                Dictionary<string, object> result = JsonToDictionary.JSONToObject<Dictionary<string, object>>(json);
                ReturnData data = new ReturnData();
                data.Code = Convert.ToInt32(result["Code"]);
                data.Msg = result["Msg"].ToString();
                data.Data = result["Data"].ToString();
                return data;
            }
            catch
            {
                // Any failure, whether network, parsing or a missing key, returns Code 0 with
                // empty Msg and Data instead of throwing.
                ReturnData data = new ReturnData();
                data.Code = 0;
                data.Msg = "";
                data.Data = "";
                return data;
            }
        }

        public static void analysisClick(int CID, int Type = 0)
        {
            // A new thread does the work, so the caller does not wait for the HTTP post.
            Thread logThread = new Thread(new ParameterizedThreadStart((o) =>
            {
                int cid = (int)((object[])o)[0];
                int type = (int)((object[])o)[1];
                string str = String.Format("abc{0}|cid{1}", cid, type);
                // A key already in the list skips the post.
                if (Common.PublicConfig.analysisClickList.Contains(str))
                {
                    return;
                }
                Common.PublicConfig.analysisClickList.Add(str);
                NewC.POST_HTTP(PublicConfig.HttpProt + "/api/Doc/AddAction", String.Format("abc={0}&cid={1}&type=1", cid, type), "", false);
            }));
            // Unpacked in this order at the top of the thread body.
            logThread.Start(new object[] { CID, Type });
        }
    }
}
