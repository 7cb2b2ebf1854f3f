/*
 * Signs in with a username, password and captcha, keeps the returned session cookie in shared
 * configuration and AES-encrypted on disk, and later reloads it to query the account. The login
 * step writes the cookie file that the User constructor reads back on a later run. GetUserInfo
 * then sends whatever cookie is in the shared configuration with each request. On success it
 * records the login state and the profile in shared state, so other code can read them without
 * another request.
 */
using System;
using System.Collections.Generic;
using Mode;
using System.IO;

namespace Dal.bi
{
    public static class Login
    {
        /// <summary>
        /// 账号密码登录, 成功后保存 Cookie
        /// </summary>
        /// <returns>服务器返回的消息</returns>
        public static string LoginBilibili(string Username, string Password, string Code)
        {
            try
            {
                // Each field is escaped with Uri.EscapeDataString so characters such as & or = in
                // a password cannot split the form body.
                string json = Common.NewC.POST_HTTP(Common.PublicConfig.HttpProt + "/x/passport-login/web/login", "username=" + Uri.EscapeDataString(Username)
                    + "&password=" + Uri.EscapeDataString(Password) + "&captcha=" + Uri.EscapeDataString(Code), "", false);
                Dictionary<string, object> result = Common.JsonToDictionary.JSONToObject<Dictionary<string, object>>(json);
                // Only a code of "0" stores the cookie; any other code skips that step but still
                // returns the server's message below.
                if (result["code"].ToString() == "0")
                {
                    string url = ((Dictionary<string, object>)result["data"])["url"].ToString();
                    // The cookie is cut from the redirect URL's query string, from after "?" up to
                    // "&gourl". Each "&" then becomes "; " so it fits a Cookie header, e.g.
                    // "a=1&b=2" becomes "a=1; b=2".
                    Common.PublicConfig.BilibiliCookie = Common.NewC.GetString(url, "?", "&gourl", false, 0).Replace("&", "; ");
                    Common.NewC.CheckDownloadDir(Common.PublicConfig.BilibiliCookieFilePath);
                    File.WriteAllText(Common.PublicConfig.BilibiliCookieFilePath, Common.Aes.Encrypt_AES(Common.PublicConfig.BilibiliCookie));
                }
                return result["message"].ToString();
            }
            catch
            {
                // Any failure here, such as a network error, malformed JSON or a missing key,
                // collapses into this fixed message.
                return "登录失败";
            }
        }
    }

    /// <summary>
    /// Constructing it loads any saved cookie into shared configuration, so create it before
    /// calling GetUserInfo.
    /// </summary>
    public class User
    {
        /// <summary>
        /// 是否登录
        /// </summary>
        public bool IsLogin = false;
        /// <summary>
        /// 构造函数
        /// </summary>
        public User()
        {
            if (File.Exists(Common.PublicConfig.BilibiliCookieFilePath)) //如果文件存在，读取数据
            {
                Common.PublicConfig.BilibiliCookie = Common.Aes.Decrypt_AES(File.ReadAllText(Common.PublicConfig.BilibiliCookieFilePath));
                // An empty decrypted string counts as logged out; a missing file leaves IsLogin
                // false and the shared cookie untouched.
                IsLogin = Common.PublicConfig.BilibiliCookie != string.Empty;
            }
        }

        /// <summary>
        /// 获取用户信息
        /// </summary>
        /// <returns></returns>
        public Mode.BiliUserInfo GetUserInfo() 
        {
            int retryCount = 0;
            while (true)
            {
                try
                {
                    string accountJson = Common.NewC.GET_HTTP(Common.PublicConfig.HttpProt + "/x/member/web/account", Common.PublicConfig.BilibiliCookie, false);
                    Dictionary<string, object> dicAccountData = Common.JsonToDictionary.JSONToObject<Dictionary<string, object>>(accountJson);
                    string json = Common.NewC.GET_HTTP(Common.PublicConfig.HttpProt + "/x/web-interface/nav", Common.PublicConfig.BilibiliCookie, false);
                    Dictionary<string, object> dicUserData = Common.JsonToDictionary.JSONToObject<Dictionary<string, object>>(json);
                    // Both responses are fetched before login is checked; the account reply is
                    // read only when the nav reply reports a login.
                    dicUserData = dicUserData["data"] as Dictionary<string, object>;
                    if ((bool)dicUserData["isLogin"])
                    {
                        dicAccountData = dicAccountData["data"] as Dictionary<string, object>;
                        Dictionary<string, object> dicLevelInfo = dicUserData["level_info"] as Dictionary<string, object>;
                        int level = 0;
                        int.TryParse(dicLevelInfo["current_level"].ToString(), out level);
                        Mode.BiliUserInfo userInfo = new Mode.BiliUserInfo()
                        {
                            Mid = Convert.ToInt32(dicUserData["mid"]),
                            UName = dicUserData["uname"].ToString(),
                            Face = dicUserData["face"].ToString(),
                            Scores = Convert.ToInt32(dicUserData["score"]),
                            Coins = -1,
                            BCoins = Convert.ToInt32(dicAccountData["bcoins"]),
                            Sign = "",
                            Level_Info_Next_EXP = level,
                            Level_Info_Current_Level = Convert.ToInt32(dicLevelInfo["current_level"]),
                            Level_Info_Current_Min = Convert.ToInt32(dicLevelInfo["current_min"]),
                            Level_Info_Current_EXP = Convert.ToInt32(dicLevelInfo["current_exp"]),
                            VipType = Convert.ToInt32(dicAccountData["vipType"]),
                            VipStatus = Convert.ToInt32(dicAccountData["vipStatus"]),
                            UserStatus = dicAccountData["vip"].ToString()
                        };
                        // The shared flag, this instance's flag and the cached profile are all set
                        // together, so they agree after a success.
                        Common.PublicConfig.BilibiliIsLogin = true;
                        IsLogin = true;
                        Common.PublicVar.UserInfo = userInfo;
                        return userInfo;
                    }
                    // The post-increment compares the old count, so counts 0 through 3 loop again
                    // and the fifth not-logged-in reply gives up.
                    if (retryCount++ > 3)
                    {
                        Common.PublicConfig.BilibiliIsLogin = false;
                        IsLogin = false;
                        return new Mode.BiliUserInfo()
                        {
                            UName = "还未登录"
                        };
                    }
                }
                catch
                {
                    // An exception returns the placeholder at once, without retrying and without
                    // changing IsLogin or the shared login flag.
                    return new Mode.BiliUserInfo()
                    {
                        UName = "还未登录"
                    };
                }
            }
        }
    }
}
