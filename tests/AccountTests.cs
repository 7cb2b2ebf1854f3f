using System.Collections.Generic;
using System.IO;
using BiliServer;
using Common;
using Dal;
using Dal.bi;
using Mode;
using User = Dal.bi.User;
using Xunit;

namespace BackEnd.Tests
{
    [Collection("StandIn")]
    public class AccountTests
    {
        private readonly StandIn StandIn;

        public AccountTests(StandIn standIn)
        {
            StandIn = standIn;
        }

        /// <summary>
        /// Adds the user only when the mid is absent, so a second sign-in with the same mid doesn't
        /// add a duplicate. Bilibili.Login then signs in with the password "pw" + mid. The
        /// Dal.bi.User is created only after Login, so it starts from the sign-in that was just
        /// made.
        /// </summary>
        private User SignIn(int mid)
        {
            if (!StandIn.Catalogue.Users.Exists(u => u.Mid == mid))
            {
                StandIn.Catalogue.Users.Add(new BiliServer.User { Mid = mid, Name = "user" + mid, Password = "pw" + mid, Level = 5, BCoins = 12, VipStatus = 1 });
            }
            Bilibili.Login("user" + mid, "pw" + mid, "code");
            return new User();
        }

        [Fact]
        public void SignInIsReadBackAndGivesTheAccount()
        {
            // Clears any cookie an earlier test left behind, so only this sign-in can make the
            // user signed in.
            PublicConfig.BilibiliCookie = "";

            User user = SignIn(4001);
            BiliUserInfo info = user.GetUserInfo();

            Assert.True(user.IsLogin);
            Assert.Equal(4001, info.Mid);
            Assert.Equal("user4001", info.UName);
            Assert.Equal(5, info.Level_Info_Current_Level);
            Assert.Equal(12, info.BCoins);
            Assert.Equal(1, info.VipStatus);
        }

        [Fact]
        public void AWrongPasswordLeavesItSignedOut()
        {
            StandIn.Catalogue.Users.Add(new BiliServer.User { Mid = 4002, Name = "user4002", Password = "right" });
            // Deletes the cookie file and clears the cookie in memory. Without both, a sign-in
            // saved by an earlier test could make the new User look signed in.
            File.Delete(PublicConfig.BilibiliCookieFilePath);
            PublicConfig.BilibiliCookie = "";

            Assert.Equal("账号或者密码错误", Login.LoginBilibili("user4002", "wrong", "code"));
            User user = new User();

            Assert.False(user.IsLogin);
            // A signed-out User still returns account info, with this placeholder as its name.
            Assert.Equal("还未登录", user.GetUserInfo().UName);
        }

        /// <summary>
        /// The large folder (Fid mid*10+1) holds 31 videos, av mid*100 to mid*100+30. Every tenth
        /// one (i = 0, 10, 20, 30) is marked invalid, which leaves 4 invalid and 27 valid. The
        /// small folder (Fid mid*10+2) holds only the first video.
        /// </summary>
        private BiliServer.User AddFolderOwner(int mid)
        {
            BiliServer.User owner = new BiliServer.User { Mid = mid, Name = "user" + mid, Password = "pw" + mid };
            Folder big = new Folder { Fid = mid * 10 + 1, Name = "大收藏夹" };
            for (int i = 0; i < 31; i++)
            {
                StandIn.Catalogue.Videos.Add(new Video { Av = mid * 100 + i, Title = "收藏" + i, Mid = 1, Up = "up", Invalid = i % 10 == 0 });
                big.Videos.Add(mid * 100 + i);
            }
            owner.Folders.Add(big);
            owner.Folders.Add(new Folder { Fid = mid * 10 + 2, Name = "小收藏夹", Videos = { mid * 100 } });
            StandIn.Catalogue.Users.Add(owner);
            return owner;
        }

        [Fact]
        public void GetFolderListAndGetFolderVideoListTheSignedInUsersFavourites()
        {
            AddFolderOwner(4003);
            SignIn(4003).GetUserInfo();

            // The result maps "info" to the owner and numbered keys to folders. As the asserts
            // show, key "2" is the large folder and key "1" is the small one.
            Dictionary<string, Dictionary<string, string>> folders = Bilibili.GetFolderList();
            Dictionary<string, Dictionary<string, string>> videos = Bilibili.GetFolderVideo(folders, "2");

            Assert.Equal("4003", folders["info"]["uid"]);
            Assert.Equal("大收藏夹", folders["2"]["name"]);
            Assert.Equal("31", folders["2"]["cur_count"]);
            Assert.Equal("1", folders["1"]["cur_count"]);
            Assert.Equal(31, videos.Count);
            Assert.Contains(videos.Values, v => v["title"] == "收藏29");
            // There are only two folders, so key "3" gives null rather than an empty list.
            Assert.Null(Bilibili.GetFolderVideo(folders, "3"));
        }

        [Fact]
        public void GetFolderVideoFilterKeepsOnlyValidVideos()
        {
            AddFolderOwner(4004);

            // Asks for the folders of mid 4004 directly, without signing in. With the filter on,
            // the 4 invalid videos are dropped: 31 - 4 = 27, and every kept video has state "0".
            Dictionary<string, Dictionary<string, string>> videos = Bilibili.GetFolderVideo(Bilibili.GetFolderList(4004), "2", true);

            Assert.Equal(27, videos.Count);
            Assert.All(videos.Values, v => Assert.Equal("0", v["state"]));
        }

        [Fact]
        public void GetUpVideoListGivesAllOfTheSignedInUploadersVideos()
        {
            // Adds 31 videos, av 400500 to 400530, for uploader 4005. The assert on av 400530
            // checks that the last one is included as well.
            for (int i = 0; i < 31; i++)
            {
                StandIn.Catalogue.Videos.Add(new Video { Av = 400500 + i, Title = "投稿" + i, Mid = 4005, Pic = "http://pic.example/" + i + ".jpg" });
            }
            SignIn(4005).GetUserInfo();

            Dictionary<string, Dictionary<string, string>> videos = Bilibili.GetUpVideoList();

            Assert.Equal(31, videos.Count);
            Assert.Contains(videos.Values, v => v["aid"] == "400530" && v["title"] == "投稿30");
        }
    }
}
