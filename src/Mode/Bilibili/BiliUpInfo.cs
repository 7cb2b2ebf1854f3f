namespace Mode.Bilibili
{
    /// <summary>
    /// UP主信息 API 返回
    /// </summary>
    public class BiliUpInfo
    {
        public BiliUpInfo_Data Data;

        public class BiliUpInfo_Data
        {
            public string Face;
        }
    }
}
