/*
 * Points the shared PublicConfig at a base address and a working folder, fetches a video's details
 * by its numeric av, and prints each part. It then downloads only the first part into the folder
 * and polls until the download completes or reports an error. It returns 1 on too few arguments,
 * on a video with no parts, or on a download error, and 0 after printing the saved file's size.
 */
using System;
using System.IO;
using System.Threading;
using Common;
using Dal;
using Mode;

namespace Example
{
    /// <summary>
    /// Reads a video's details and downloads its first part: Example &lt;base address&gt; &lt;av&gt; &lt;folder&gt;
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("usage: Example <base address> <av> <folder>");
                return 1;
            }
            PublicConfig.HttpProt = args[0].TrimEnd('/');
            string folder = Path.GetFullPath(args[2]);
            // The Temp and Log paths both end with a directory separator character.
            PublicConfig.TempDir = Path.Combine(folder, "Temp") + Path.DirectorySeparatorChar;
            PublicConfig.LogDir = Path.Combine(folder, "Log") + Path.DirectorySeparatorChar;

            // int.Parse throws FormatException on a non-numeric av instead of returning 1.
            BiliVideo video = Bilibili.GetVideoInfo(int.Parse(args[1]));
            Console.WriteLine("Title: " + video.Title);
            foreach (BiliPInfo part in video.DownLoadData)
            {
                Console.WriteLine("  P" + part.P + " cid " + part.Cid + ": " + part.PName);
            }
            // This check must come before DownLoadData[0] is read below.
            if (video.DownLoadData.Count == 0)
            {
                return 1;
            }

            string savePath = Path.Combine(folder, video.Title + "_P1.flv");
            MulitThreadDownload download = new MulitThreadDownload(savePath, new JJDownInfo { Pinfo = video.DownLoadData[0] });
            download.Start();
            // The loop polls every 500 ms and stops as soon as either flag is set.
            while (!download.isComplete && !download.isError)
            {
                Console.WriteLine(string.Format("Progress: {0:0.0}%", download.Progress));
                Thread.Sleep(500);
            }
            if (download.isError)
            {
                Console.WriteLine("Error: " + download.errorMsg);
                return 1;
            }
            Console.WriteLine("Saved: " + savePath + " (" + new FileInfo(savePath).Length + " bytes)");
            return 0;
        }
    }
}
