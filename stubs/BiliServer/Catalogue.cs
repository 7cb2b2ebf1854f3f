// Stand-in data for the stand-in server (see Server.cs): what the catalogue of videos, users and series holds.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace BiliServer
{
    public class Catalogue
    {
        /// <summary>App id and secret of the app's own server (song links).</summary>
        public string AppID = "";
        public string SK = "";
        /// <summary>Sign secrets: view API, app play-url request, web and fallback play-url requests.</summary>
        public string ViewSecret = "";
        public string AppSecret = "";
        public string WebSecret = "";
        /// <summary>Media file name -> path of the file served under /media/.</summary>
        public Dictionary<string, string> Media = new Dictionary<string, string>();
        public List<Video> Videos = new List<Video>();
        public List<User> Users = new List<User>();
        public List<Series> Series = new List<Series>();
        /// <summary>Movie id -> av.</summary>
        public Dictionary<int, int> Movies = new Dictionary<int, int>();

        public static Catalogue Load(string path)
        {
            Catalogue catalogue = JsonSerializer.Deserialize<Catalogue>(File.ReadAllText(path),
                new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true });
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            foreach (string name in new List<string>(catalogue.Media.Keys))
            {
                catalogue.Media[name] = Path.Combine(folder, catalogue.Media[name]);
            }
            return catalogue;
        }
    }

    public class Video
    {
        public int Av;
        public string Title = "";
        public string Description = "";
        public string Up = "";
        public int Mid;
        public string UpSign = "";
        public string Pic = "";
        public string Sort = "";
        public string SubSort = "";
        public long Time;
        /// <summary>"" normal; "refused": the view API refuses it; "needLogin": its page asks for a sign-in; "oldPage": refused, and its page lists the parts without the initial state; "moved": it moved to MovedTo.</summary>
        public string State = "";
        public int MovedTo;
        /// <summary>Media id of the series this video belongs to (0: none).</summary>
        public int MediaId;
        /// <summary>Fails in favourite folders (deleted video).</summary>
        public bool Invalid;
        public List<Part> Parts = new List<Part>();
    }

    public class Part
    {
        public int Cid;
        public int Page;
        public string Name = "";
        /// <summary>durl segments: media names, in order.</summary>
        public List<string> Media = new List<string>();
        /// <summary>DASH streams: media names of the video and the audio.</summary>
        public string DashVideo;
        public string DashAudio;
        /// <summary>Request kinds that serve this part (default, android, html5, bak); empty: all.</summary>
        public List<string> Kinds = new List<string>();
        public List<int> Qualities = new List<int> { 80, 64, 32 };
        /// <summary>Duration in ms.</summary>
        public long Length;
        /// <summary>Audio link that the app server gives for this cid.</summary>
        public string Song;
    }

    public class User
    {
        public int Mid;
        public string Name = "";
        public string Password = "";
        public string Face = "";
        public int Level;
        public int Score;
        public int BCoins;
        public int VipType;
        public int VipStatus;
        public List<Folder> Folders = new List<Folder>();
    }

    public class Folder
    {
        public int Fid;
        public string Name = "";
        /// <summary>Avs of the videos in the folder.</summary>
        public List<int> Videos = new List<int>();
    }

    public class Series
    {
        public int SeasonId;
        public int MediaId;
        public string Title = "";
        public string Cover = "";
        public string Evaluate = "";
        public string PubTime = "";
        public int IsFinish;
        public int IsStarted;
        public int Weekday;
        /// <summary>The season JSON is missing: only the media page tells the series.</summary>
        public bool NoSeasonJson;
        /// <summary>Episode pages show an area-limit notice instead of the series.</summary>
        public bool AreaLimit;
        public List<Episode> Episodes = new List<Episode>();
    }

    public class Episode
    {
        public int EpisodeId;
        public int Av;
        public int Cid;
        public string Index = "";
        public string IndexTitle = "";
        /// <summary>The season JSON leaves out this episode's cid (the episode list has it).</summary>
        public bool NoCidInSeason;
    }
}
