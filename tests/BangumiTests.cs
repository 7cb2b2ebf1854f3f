/*
 * Tests the bangumi look-ups: episode to season, season and media pages, and the cid and av
 * look-ups. Each test adds series under its own season id, and every id inside a series is derived
 * from that season id.
 */
using System.Collections.Generic;
using BiliServer;
using Dal;
using Mode;
using Xunit;

namespace BackEnd.Tests
{
    [Collection("StandIn")]
    public class BangumiTests
    {
        private readonly StandIn StandIn;

        public BangumiTests(StandIn standIn)
        {
            StandIn = standIn;
        }

        /// <summary>
        /// Derives all ids from seasonId. For 5001: media id 5002, episodes 50011 and 50012, cids
        /// 500101 and 500102. The second episode carries no cid in the season data, so the asserts
        /// on its cid check that the library still finds it.
        /// </summary>
        private Series AddSeries(int seasonId, bool noSeasonJson = false)
        {
            Series series = new Series
            {
                SeasonId = seasonId,
                MediaId = seasonId + 1,
                Title = "番剧" + seasonId,
                Cover = "http://cover.example/" + seasonId + ".jpg",
                Evaluate = "简介\r\n第二行",
                IsFinish = 1,
                Weekday = 3,
                NoSeasonJson = noSeasonJson,
                Episodes =
                {
                    new Episode { EpisodeId = seasonId * 10 + 1, Av = seasonId * 10 + 1, Cid = seasonId * 100 + 1, Index = "1", IndexTitle = "开始" },
                    new Episode { EpisodeId = seasonId * 10 + 2, Av = seasonId * 10 + 2, Cid = seasonId * 100 + 2, Index = "2", IndexTitle = "继续", NoCidInSeason = true }
                }
            };
            StandIn.Catalogue.Series.Add(series);
            return series;
        }

        /// <summary>
        /// Checks that the \r\n in the synopsis is removed ("简介\r\n第二行" becomes "简介第二行"). Also
        /// checks that the index title is built as index + "、" + title, so episode 2 gives "2、继续".
        /// </summary>
        private static void AssertSeries(BiliSP sp, int seasonId)
        {
            Assert.Equal("番剧" + seasonId, sp.Title);
            Assert.Equal("http://cover.example/" + seasonId + ".jpg", sp.Cover);
            Assert.Equal("简介第二行", sp.Description);
            Assert.Equal(1, sp.IsFinish);
            Assert.Equal(3, sp.Weekday);
            Assert.Equal(2, sp.Episodes.Count);
            Assert.Equal(seasonId * 100 + 1, System.Convert.ToInt32(((Dictionary<string, object>)sp.Episodes[0])["cid"]));
            Assert.Equal(seasonId * 100 + 2, System.Convert.ToInt32(((Dictionary<string, object>)sp.Episodes[1])["cid"]));
            Assert.Equal("2、继续", ((Dictionary<string, object>)sp.Episodes[1])["index_title"]);
        }

        [Fact]
        public void EpToAnimeIDAndGetAnimeDownStringGiveTheSeriesWithEveryCid()
        {
            AddSeries(5001);
            // A series with an area limit, so that its episode 50031 makes EpToAnimeID return -2.
            StandIn.Catalogue.Series.Add(new Series { SeasonId = 5003, AreaLimit = true, Episodes = { new Episode { EpisodeId = 50031 } } });

            int seasonId = Bilibili.EpToAnimeID(50011, out CheckResult.CheckType type);

            Assert.Equal(5001, seasonId);
            Assert.Equal(CheckResult.CheckType.iBilibiliEp, type);
            // An unknown episode gives -1, while an episode of the area-limited series gives -2.
            Assert.Equal(-1, Bilibili.EpToAnimeID(59999, out type));
            Assert.Equal(-2, Bilibili.EpToAnimeID(50031, out type));
            AssertSeries(Bilibili.GetAnimeDownString(seasonId, CheckResult.CheckType.iBilibiliEp), 5001);
        }

        [Fact]
        public void WithoutTheSeasonJsonTheMediaPageGivesTheSeries()
        {
            AddSeries(5002, true);

            // The media id is the season id + 1, so season 5002 gives 5003. The season JSON is
            // withheld, so the series has to come from the media page.
            Assert.Equal(5003, Bilibili.GetBangumiMediaIDForSSID(5002));
            Dictionary<string, object> mediaInfo = Bilibili.GetBangumiMediaInfo(5003, CheckResult.CheckType.iBilibiliMD);
            Assert.Equal("番剧5002", mediaInfo["bangumi_title"]);
            Assert.Equal("1、开始", ((Dictionary<string, object>)((System.Collections.ArrayList)mediaInfo["episodes"])[0])["index_title"]);
            AssertSeries(Bilibili.GetAnimeDownString(5002, CheckResult.CheckType.iBilibiliSSID), 5002);
        }

        [Fact]
        public void CidLookUpsGiveTheCatalogueNumbers()
        {
            Series series = AddSeries(5004);
            // The video shares the series' media id (5005) and has its own part cid 1. The assert
            // then shows that the av look-up returns the series' first episode cid, 500401, and
            // not 1.
            StandIn.Catalogue.Videos.Add(new Video { Av = 50041, MediaId = series.MediaId, Parts = { new Part { Cid = 1, Page = 1 } } });
            StandIn.Catalogue.Movies[5005] = 50041;
            BiliVideo video = new BiliVideo { DownLoadData = new List<BiliPInfo> { new BiliPInfo { Cid = 77 } } };

            Assert.Equal(500401, Bilibili.GetAnimeCIDForAv(50041));
            Assert.Equal(0, Bilibili.GetAnimeCIDForAv(59998));
            Assert.Equal(500402, Bilibili.GetAnimeCIDForAnimeIDAndEpisodeID(5004, 50042));
            Assert.Equal(0, Bilibili.GetAnimeCIDForAnimeIDAndEpisodeID(5004, 59997));
            // FormatCID falls back in three steps. When the season and episode are found it gives
            // their cid (500402). For an unknown episode it gives the first DownLoadData cid (77).
            // With an empty dictionary it gives the number passed in (5).
            Assert.Equal(500402, Data.FormatCID(5, video, new Dictionary<string, object> { { "season_id", 5004 }, { "episode_id", 50042 } }));
            Assert.Equal(77, Data.FormatCID(5, video, new Dictionary<string, object> { { "season_id", 5004 }, { "episode_id", 59997 } }));
            Assert.Equal(5, Data.FormatCID(5, video, new Dictionary<string, object>()));
            // Movie id 5005 is mapped to av 50041. An unmapped id (5006) gives 0.
            Assert.Equal(50041, Bilibili.GetAvForMovieID(5005));
            Assert.Equal(0, Bilibili.GetAvForMovieID(5006));
        }
    }
}
