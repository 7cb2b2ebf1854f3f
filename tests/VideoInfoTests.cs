/*
 * Checks that Bilibili.GetVideoInfo turns a Video record from StandIn.Catalogue into a BiliVideo,
 * across plain, refused, oldPage, moved, missing and needLogin cases. Each test seeds the
 * catalogue through AddVideo, looks the video up by av number, and compares the result with
 * AssertVideo, which expects exactly the values AddVideo wrote. Each test uses its own av numbers.
 */
using BiliServer;
using Common;
using Dal;
using Mode;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// xUnit gives every class in the "StandIn" collection the same StandIn instance, so users and
    /// videos added here stay in the catalogue for later tests.
    /// </summary>
    [Collection("StandIn")]
    public class VideoInfoTests
    {
        private readonly StandIn StandIn;

        public VideoInfoTests(StandIn standIn)
        {
            StandIn = standIn;
        }

        private Video AddVideo(int av, string state = "")
        {
            // Adds uploader 77 only once, because the catalogue is shared and AddVideo is called
            // many times.
            if (!StandIn.Catalogue.Users.Exists(u => u.Mid == 77))
            {
                StandIn.Catalogue.Users.Add(new User { Mid = 77, Name = "小明", Face = "http://face.example/77.jpg" });
            }
            // Each part's Cid is av * 10 + page. For av 2006 this gives 20061 and 20062, which the
            // oldPage check expects.
            Video video = new Video
            {
                Av = av,
                Title = "测试视频" + av,
                Description = "简介" + av,
                Up = "小明",
                Mid = 77,
                UpSign = "签名",
                Pic = "http://pic.example/" + av + ".jpg",
                Sort = "动画",
                SubSort = "MAD·AMV",
                Time = 1500000000,
                State = state,
                Parts =
                {
                    new Part { Cid = av * 10 + 1, Page = 1, Name = "第一集" },
                    new Part { Cid = av * 10 + 2, Page = 2, Name = "第二集" }
                }
            };
            StandIn.Catalogue.Videos.Add(video);
            return video;
        }

        private static void AssertVideo(BiliVideo info, int av)
        {
            Assert.Equal(av, info.Av);
            Assert.Equal("测试视频" + av, info.Title);
            Assert.Equal("简介" + av, info.Description);
            Assert.Equal("小明", info.Up);
            // The face URL is stored only on User 77, not on the Video, so this field has to come
            // from the uploader's record.
            Assert.Equal("http://face.example/77.jpg", info.UpImage);
            Assert.Equal("动画", info.Sort);
            Assert.Equal("MAD·AMV", info.SubSort);
            Assert.Equal("http://pic.example/" + av + ".jpg", info.Img);
            Assert.Equal(2, info.DownLoadData.Count);
            Assert.Equal(av * 10 + 2, info.DownLoadData[1].Cid);
            // PName is the page number, then "、", then the part name. Page 2 named "第二集" gives
            // "2、第二集".
            Assert.Equal("2、第二集", info.DownLoadData[1].PName);
        }

        [Fact]
        public void GetVideoInfoReadsATwoPartVideoFromTheApi()
        {
            AddVideo(2001);

            BiliVideo info = Bilibili.GetVideoInfo(2001);

            AssertVideo(info, 2001);
            Assert.Null(info.Mid); // only the page path reads the uploader's mid
        }

        [Fact]
        public void GetVideoInfoReadsAVideoThatTheApiRefusesFromItsPage()
        {
            AddVideo(2002, "refused");

            BiliVideo info = Bilibili.GetVideoInfo(2002);

            AssertVideo(info, 2002);
            // Mid comes back as a string here, "77", not as the int stored on the Video.
            Assert.Equal("77", info.Mid);
            Assert.Equal("签名", info.UpSign);
            Assert.Equal(1500000000, info.BilibiliTime);

            AddVideo(2006, "oldPage");
            BiliVideo old = Bilibili.GetVideoInfo(2006);
            Assert.Equal("测试视频2006", old.Title);
            Assert.Equal(2, old.DownLoadData.Count);
            Assert.Equal(20062, old.DownLoadData[1].Cid);
            Assert.Equal("2、第二集", old.DownLoadData[1].PName);
        }

        [Fact]
        public void GetVideoInfoFollowsMovesAndTitlesMissingAndNeedsLoginVideos()
        {
            AddVideo(2003);
            // This record holds only a move marker. Looking up 2004 should give the title and
            // parts of 2003.
            StandIn.Catalogue.Videos.Add(new Video { Av = 2004, State = "moved", MovedTo = 2003 });
            AddVideo(2005, "needLogin");
            // Empties the cookie before the needLogin video is looked up.
            PublicConfig.BilibiliCookie = "";

            BiliVideo moved = Bilibili.GetVideoInfo(2004);
            Assert.Equal("测试视频2003", moved.Title);
            Assert.Equal(2, moved.DownLoadData.Count);
            // Av 2999 is never added to the catalogue, so its title is expected to be resource
            // string 6206.
            Assert.Equal(StringResources.Strings.Get(6206), Bilibili.GetVideoInfo(2999).Title);
            Assert.Equal(StringResources.Strings.Get(6134), Bilibili.GetVideoInfo(2005).Title);
        }
    }
}
