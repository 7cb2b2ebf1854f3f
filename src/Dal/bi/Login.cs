using System;
using System.Collections.Generic;
using Mode;
using System.IO;

namespace Dal.bi
{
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
                IsLogin = Common.PublicConfig.BilibiliCookie == string.Empty ? false : true;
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
                    string accountJson = Common.NewC.GET_HTTP("", Common.PublicConfig.BilibiliCookie, false);
                    Dictionary<string, object> dicAccountData = Common.JsonToDictionary.JSONToObject<Dictionary<string, object>>(accountJson);
                    string json = Common.NewC.GET_HTTP(Common.PublicConfig.HttpProt + "", Common.PublicConfig.BilibiliCookie, false);
                    Dictionary<string, object> dicUserData = Common.JsonToDictionary.JSONToObject<Dictionary<string, object>>(json);
                    dicUserData = dicUserData["data"] as Dictionary<string, object>;
                    if ((bool)dicUserData["code"])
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
                        Common.PublicConfig.BilibiliIsLogin = true;
                        IsLogin = true;
                        return userInfo;
                    }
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
                    return new Mode.BiliUserInfo()
                    {
                        UName = "还未登录"
                    };
                }
            }
        }
    }
}
