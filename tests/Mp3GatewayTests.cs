using System.Linq;
using System.Threading;
using BiliServer;
using Dal;
using Mode;
using Xunit;

namespace BackEnd.Tests
{
    [Collection("StandIn")]
    public class Mp3GatewayTests
    {
        private readonly StandIn StandIn;

        public Mp3GatewayTests(StandIn standIn)
        {
            StandIn = standIn;
        }

        [Fact]
        public void GetMp3UrlGivesTheSongOfAKnownCidAndCode0ForAnUnknownOne()
        {
            StandIn.Catalogue.Videos.Add(new Video { Av = 1001, Parts = { new Part { Cid = 10011, Song = "http://music.example/10011.mp3" } } });

            ReturnData known = Mp3Gateway.GetMp3Url(10011);
            ReturnData unknown = Mp3Gateway.GetMp3Url(10012);

            Assert.Equal(1, known.Code);
            Assert.Equal("http://music.example/10011.mp3", known.Data);
            Assert.Equal(0, unknown.Code);
        }

        [Fact]
        public void AnalysisClickReachesTheServerOncePerCidAndType()
        {
            // Counts the server's recorded requests for one type argument. The query names that
            // argument "cid" and puts the number passed first under "abc".
            int Count(string type) => StandIn.Server.Actions.Count(a => a == "abc=1002&cid=" + type + "&type=1");

            Mp3Gateway.analysisClick(1002, 0);
            // The click reaches the server asynchronously, so the test polls rather than checking
            // at once.
            Assert.True(StandIn.WaitFor(() => Count("0") == 1));
            Mp3Gateway.analysisClick(1002, 0);
            Mp3Gateway.analysisClick(1002, 1);
            Assert.True(StandIn.WaitFor(() => Count("1") == 1));
            // Repeating (1002, 0) must not send a second request. The pause gives a late duplicate
            // time to arrive before the count is checked.
            Thread.Sleep(300);

            Assert.Equal(1, Count("0"));
        }
    }
}
