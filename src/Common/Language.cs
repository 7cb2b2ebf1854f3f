namespace Common
{
    public static class Language
    {
        /// <summary>
        /// 界面文字; 中文为原文, 没有其他语言表
        /// </summary>
        public static string GetMsg(string Text)
        {
            return Text;
        }
    }
}
