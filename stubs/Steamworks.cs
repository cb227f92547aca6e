// Stand-in for the Steam client library (Facepunch.Steamworks). It keeps stats, achievements and
// leaderboard scores in memory, answers fetches from what it holds, delivers results through
// Client.Update and says on the console each thing it is told. Its host can switch it off
// (SteamHost.Online) to show a lost connection.
using System;
using System.Collections.Generic;
using System.Linq;
using Headless;

namespace Facepunch.Steamworks.Callbacks
{
    public enum Result { OK = 1, Fail = 2, NoConnection = 3 }
}

namespace Facepunch.Steamworks
{
    public static class Config
    {
        public static void ForUnity(string platform) { Engine.Print("steam: config for " + platform); }
    }

    /// <summary>What the Steam client holds, kept for the host to read.</summary>
    public static class SteamHost
    {
        public static bool Online = true;
        public static readonly Dictionary<string, int> Stats = new Dictionary<string, int>();
        public static readonly HashSet<string> Achievements = new HashSet<string>();
        public static readonly Dictionary<string, List<int>> Boards = new Dictionary<string, List<int>>();

        internal static void Reset()
        {
            Online = true;
            Stats.Clear();
            Achievements.Clear();
            Boards.Clear();
            Client.Instance = null;
        }
    }

    public class Client : IDisposable
    {
        public enum LeaderboardSortMethod { None, Ascending, Descending }

        public enum LeaderboardDisplayType { None, Numeric, TimeSeconds, TimeMilliSeconds }

        internal readonly Queue<Action> m_pending = new Queue<Action>();
        bool m_disposed;

        public static Client Instance { get; internal set; }

        public Stats Stats { get; private set; }
        public Achievements Achievements { get; private set; }
        public Overlay Overlay { get; private set; }
        public Friends Friends { get; private set; }

        public Client(uint appId)
        {
            Instance = this;
            Stats = new Stats(this);
            Achievements = new Achievements(this);
            Overlay = new Overlay();
            Friends = new Friends();
            Engine.Print("steam: client for app " + appId);
        }

        public bool IsValid { get { return !m_disposed && SteamHost.Online; } }

        /// <summary>Delivers the answers that are due.</summary>
        public void Update()
        {
            while (IsValid && m_pending.Count > 0) m_pending.Dequeue()();
        }

        public void Dispose()
        {
            m_disposed = true;
            if (Instance == this) Instance = null;
        }

        /// <summary>
        /// The sort method and display type are ignored. Every fetch here ranks higher scores
        /// first, unlike Steam, where an Ascending board puts the lowest score at rank 1.
        /// </summary>
        public Leaderboard GetLeaderboard(string name, LeaderboardSortMethod sortMethod, LeaderboardDisplayType displayType)
        {
            if (!SteamHost.Boards.ContainsKey(name)) SteamHost.Boards[name] = new List<int>();
            return new Leaderboard(this, name);
        }
    }

    public class Stats
    {
        readonly Client m_client;
        internal Stats(Client client) { m_client = client; }

        /// <summary>
        /// The store argument is ignored and the total changes in memory at once, whereas
        /// Facepunch.Steamworks sends the stats to Steam when store is true.
        /// </summary>
        public bool Add(string name, int amount = 1, bool store = true)
        {
            if (!m_client.IsValid) return false;
            int value;
            SteamHost.Stats.TryGetValue(name, out value);
            SteamHost.Stats[name] = value + amount;
            Engine.Print("steam: stat " + name + " = " + (value + amount));
            return true;
        }
    }

    public class Achievements
    {
        readonly Client m_client;
        internal Achievements(Client client) { m_client = client; }

        /// <summary>
        /// The apply argument is ignored, whereas Facepunch.Steamworks stores the stats on Steam
        /// when apply is true.
        /// </summary>
        public bool Trigger(string id, bool apply = true)
        {
            if (!m_client.IsValid) return false;
            SteamHost.Achievements.Add(id);
            Engine.Print("steam: achievement " + id);
            return true;
        }
    }

    public class Overlay
    {
        public void OpenUrl(string url) { Engine.Print("steam: overlay " + url); }
    }

    public class Friends
    {
        /// <summary>The stand-in's user has no friends listed.</summary>
        public IEnumerable<SteamFriend> All { get { return Enumerable.Empty<SteamFriend>(); } }
    }

    public class SteamFriend
    {
        public ulong Id;
        public string Name;
    }

    public class Leaderboard
    {
        public enum RequestType { Global, GlobalAroundUser, Friends }

        public struct AddScoreResult
        {
            public int Score;
        }

        public struct Entry
        {
            public int GlobalRank;
            public int Score;
        }

        readonly Client m_client;
        readonly string m_name;

        internal Leaderboard(Client client, string name)
        {
            m_client = client;
            m_name = name;
        }

        public bool IsValid { get { return m_client.IsValid; } }

        /// <summary>Null until a fetch is answered.</summary>
        public Entry[] Results { get; private set; }

        /// <summary>Entries start..end (from 0) of the board, best first, answered on Client.Update.</summary>
        public bool FetchScores(RequestType request, int start, int end)
        {
            // The request type is ignored, so Friends and GlobalAroundUser answer with the same
            // global slice as Global, unlike Steam.
            if (!m_client.IsValid) return false;
            m_client.m_pending.Enqueue(() =>
            {
                List<int> scores = SteamHost.Boards[m_name].OrderByDescending(s => s).ToList();
                Results = scores.Select((s, i) => new Entry { GlobalRank = i + 1, Score = s }).Skip(start).Take(end - start).ToArray();
                Engine.Print("steam: fetched " + m_name + " (" + Results.Length + " scores)");
            });
            return true;
        }

        /// <summary>Keeps the player's score on the board (the best one when onlyIfBeatsOldScore),
        /// answered on Client.Update.</summary>
        public bool AddScore(bool onlyIfBeatsOldScore, int score, int[] subscores, Action<AddScoreResult> onSuccess, Action<Callbacks.Result> onFailure)
        {
            if (!m_client.IsValid)
            {
                if (onFailure != null) onFailure(Callbacks.Result.NoConnection);
                return false;
            }
            m_client.m_pending.Enqueue(() =>
            {
                List<int> board = SteamHost.Boards[m_name];
                // Each board here holds one score, and a better score always means a higher one
                // whatever the board's sort; subscores are ignored. For example, a board holding
                // 50 keeps 50 when 40 comes with onlyIfBeatsOldScore, but ends up holding 40
                // without it.
                if (!onlyIfBeatsOldScore || board.Count == 0 || score > board.Max())
                {
                    board.Clear();
                    board.Add(score);
                }
                Engine.Print("steam: score " + score + " on " + m_name);
                if (onSuccess != null) onSuccess(new AddScoreResult { Score = score });
            });
            return true;
        }
    }
}
