using System.IO;
using BiliServer;
using Common;
using Dal;
using Mode;
using Xunit;

namespace BackEnd.Tests
{
    [Collection("StandIn")]
    public class DownloadTests
    {
        private readonly StandIn StandIn;

        public DownloadTests(StandIn standIn)
        {
            StandIn = standIn;
        }

        private string MediaUrl(string name)
        {
            return StandIn.Server.BaseUrl + "/media/" + name;
        }

        [Fact]
        public void GetDownInfoGivesTheDurlLinksAndRemembersTheRequestKind()
        {
            StandIn.AddMedia("3001.flv", 1000);
            StandIn.AddMedia("3002.flv", 2000);
            // Only the second part lists the "html5" kind. This lets the test see which kind of
            // request GetDownInfo settles on for each cid.
            StandIn.Catalogue.Videos.Add(new Video
            {
                Av = 3001,
                Parts =
                {
                    new Part { Cid = 30011, Page = 1, Media = { "3001.flv" } },
                    new Part { Cid = 30012, Page = 2, Media = { "3002.flv" }, Kinds = { "html5" } }
                }
            });

            BiliDownInfo info = Bilibili.GetDownInfo(3001, 30011);
            BiliDownInfo webInfo = Bilibili.GetDownInfo(3001, 30012);

            Assert.Single(info.Durls);
            Assert.Equal(1000, info.Durls[0].Size);
            // A part with no listed kind gives its main link followed by a "?backup=1" copy of it.
            Assert.Equal(new[] { MediaUrl("3001.flv"), MediaUrl("3001.flv") + "?backup=1" }, info.Durls[0].Urls);
            Assert.Equal(2000, webInfo.Durls[0].Size);
            Assert.Equal(MediaUrl("3002.flv"), webInfo.Durls[0].Urls[0]);
            // GetDownInfo records the kind of request that succeeded for each cid in
            // PublicVar.ParseType.
            Assert.Equal(StringResources.Strings.Get(1872), PublicVar.ParseType[30012]);
        }

        [Fact]
        public void GetDownInfoGivesTheVideoAndAudioLinksOfADashPart()
        {
            StandIn.AddMedia("3003.m4s", 1500);
            StandIn.AddMedia("3003a.m4s", 500);
            StandIn.Catalogue.Videos.Add(new Video { Av = 3003, Parts = { new Part { Cid = 30031, Page = 1, DashVideo = "3003.m4s", DashAudio = "3003a.m4s" } } });

            // Requests the part at quality 80. The DASH part comes back as two entries, video
            // first and audio second, and the video entry is flagged VideoAndAudio.
            BiliDownInfo info = Bilibili.GetDownInfo(new BiliPInfo { Av = 3003, Cid = 30031, Qu = 80 });

            Assert.Equal(2, info.Durls.Count);
            Assert.True(info.Durls[0].VideoAndAudio);
            Assert.Equal(MediaUrl("3003.m4s"), info.Durls[0].Urls[0]);
            Assert.Equal(MediaUrl("3003a.m4s"), info.Durls[1].Urls[0]);
        }

        /// <summary>
        /// Starts the download and waits up to 60 seconds for it to finish or fail. The caller then
        /// asserts which of the two happened.
        /// </summary>
        private MulitThreadDownload Download(string savePath, int av, int cid)
        {
            MulitThreadDownload download = new MulitThreadDownload(savePath, new JJDownInfo { Pinfo = new BiliPInfo { Av = av, Cid = cid } });
            download.Start();
            Assert.True(StandIn.WaitFor(() => download.isComplete || download.isError, 60));
            return download;
        }

        [Fact]
        public void MulitThreadDownloadSavesThePartWithFourThreads()
        {
            byte[] data = StandIn.AddMedia("3004.flv", 251657); // each thread but the last holds 3 chunks and one byte
            StandIn.Catalogue.Videos.Add(new Video { Av = 3004, Parts = { new Part { Cid = 30041, Page = 1, Media = { "3004.flv" } } } });
            // Shrinks the download chunk length so this small file is split across all four
            // threads. The setting stays changed for any later test.
            PublicConfig.DLength = 0.02;
            string savePath = Path.Combine(StandIn.Folder, "out", "3004.flv");

            MulitThreadDownload download = Download(savePath, 3004, 30041);

            Assert.True(download.isComplete);
            Assert.InRange(download.Progress, 99.9f, 100f);
            // Comparing the whole file byte for byte catches any gap or overlap between the
            // threads' ranges.
            Assert.Equal(data, File.ReadAllBytes(savePath));
        }

        [Fact]
        public void MulitThreadDownloadSkipsAFinishedFileAndFailsOnDeadLinks()
        {
            StandIn.AddMedia("3005.flv", 4000);
            StandIn.Catalogue.Videos.Add(new Video { Av = 3005, Parts = { new Part { Cid = 30051, Page = 1, Media = { "3005.flv" } } } });
            string savePath = Path.Combine(StandIn.Folder, "out", "3005.flv");
            Directory.CreateDirectory(Path.GetDirectoryName(savePath));
            // The file already exists with the same size as the media (4000 bytes), but its bytes
            // are all zero.
            File.WriteAllBytes(savePath, new byte[4000]);

            MulitThreadDownload finished = Download(savePath, 3005, 30051);
            // Av 3006 is not in the catalogue, so its link cannot be fetched.
            MulitThreadDownload dead = Download(Path.Combine(StandIn.Folder, "out", "3006.flv"), 3006, 30061);

            Assert.True(finished.isComplete);
            // The file is still all zeros, which shows that nothing was downloaded over the
            // finished file.
            Assert.Equal(new byte[4000], File.ReadAllBytes(savePath));
            Assert.True(dead.isError);
            Assert.Equal("当前下载资源已失效，请重新下载！<br><br>", dead.errorMsg);
        }
    }
}
