/*
 * Holds only a nested enum, CheckType, whose three values are 0, 1 and 2 in declaration order.
 */
namespace Mode
{
    public class CheckResult
    {
        /// <summary>
        /// 编号类型
        /// </summary>
        public enum CheckType
        {
            iBilibiliEp,
            iBilibiliSSID,
            iBilibiliMD
        }
    }
}
