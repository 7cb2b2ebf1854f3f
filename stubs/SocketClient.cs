// Stand-in for the help-server connection (the downloader's own help server, which is not reachable here).
// It never connects: IsConnect stays false, so the library's UseHelpClient paths are skipped.
namespace Common
{
    public static class SocketClient
    {
        public static bool IsConnect = false;

        public static string NeedHelp(string Url, bool NeedBigVip, string Provinces)
        {
            return "";
        }
    }
}
