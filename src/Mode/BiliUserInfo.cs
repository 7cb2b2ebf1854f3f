/*
 * Account record; each new instance copies Mid from PublicVar.UserInfo when that holds a
 * BiliUserInfo, and otherwise Mid is 0.
 */
namespace Mode
{
    /// <summary>
    /// 账号信息; Mid 默认为当前登录账号
    /// </summary>
    public class BiliUserInfo
    {
        /// <summary>
        /// The first instance is built by PublicVar's own initializer while UserInfo is still null,
        /// so it gets Mid 0.
        /// </summary>
        public int Mid = Common.PublicVar.UserInfo is BiliUserInfo user ? user.Mid : 0;
        public string UName;
        public string Face;
        public string Sign;
        public string UserStatus;
        public int Scores;
        public int Coins;
        public int BCoins;
        public int VipType;
        public int VipStatus;
        public int Level_Info_Next_EXP;
        public int Level_Info_Current_Level;
        public int Level_Info_Current_Min;
        public int Level_Info_Current_EXP;
    }
}
