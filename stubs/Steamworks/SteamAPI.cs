// Stand-in for Steamworks.NET (Steam API wrapper): SteamAPI, and the local Steam that keeps users, stats and boards in a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Steamworks
{
    public static class SteamAPI
    {
        public static bool Init()
        {
            LocalSteam.ReadSettings();
            LocalSteam.running = true;
            LocalSteam.Load();
            // Always true here; Steamworks.NET returns false when Steam isn't running or the app
            // can't start with it.
            return true;
        }

        public static void RunCallbacks()
        {
            if (!LocalSteam.running)
                return;
            // Only what was posted before this call is delivered; handlers may post more for the next one.
            var due = LocalSteam.queue.ToArray();
            LocalSteam.queue.Clear();
            foreach (var (call, type, data) in due)
            {
                if (call != 0)
                {
                    if (LocalSteam.callResults.Remove(call, out Action<object> handler))
                        handler(data);
                }
                else if (LocalSteam.callbacks.TryGetValue(type, out List<Action<object>> handlers))
                {
                    foreach (Action<object> handler in handlers.ToArray())
                        handler(data);
                }
            }
        }

        public static void Shutdown()
        {
            LocalSteam.running = false;
            LocalSteam.queue.Clear();
            LocalSteam.downloads.Clear();
        }

        // Host: forgets pending callbacks, call results, registered callbacks and downloads, and re-reads
        // STEAM_DATA, STEAM_USER and STEAM_FRIENDS; Steam stays running if it was. Call it before building a scene.
        public static void HostReset()
        {
            LocalSteam.queue.Clear();
            LocalSteam.callbacks.Clear();
            LocalSteam.callResults.Clear();
            LocalSteam.downloads.Clear();
            LocalSteam.ReadSettings();
            if (LocalSteam.running)
                LocalSteam.Load();
        }
    }

    // Steam's side, done on this machine: the file is read on every call and written after every
    // change, so several processes and runs share one set of users and boards.
    internal static class LocalSteam
    {
        internal class User
        {
            public ulong Id;
            public string Name;
            public HashSet<string> Achievements = new HashSet<string>();
            public Dictionary<string, int> Stats = new Dictionary<string, int>();
        }

        internal class Entry
        {
            public ulong User;
            public int Score;
            public int[] Details;
            public long Order;
        }

        internal class Board
        {
            public string Name;
            public ELeaderboardSortMethod Sort;
            public ELeaderboardDisplayType Display;
            public List<Entry> Entries = new List<Entry>();
        }

        internal class Data
        {
            public List<User> Users = new List<User>();
            public List<Board> Boards = new List<Board>();
            public long Order;
        }

        // Individual Steam ids are this base plus the account number.
        const ulong BaseId = 76561197960265728;
        static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        internal static bool running;
        static string path, userName;
        static string[] friendNames;
        internal static readonly List<(ulong call, Type type, object data)> queue = new List<(ulong, Type, object)>();
        internal static readonly Dictionary<Type, List<Action<object>>> callbacks = new Dictionary<Type, List<Action<object>>>();
        internal static readonly Dictionary<ulong, Action<object>> callResults = new Dictionary<ulong, Action<object>>();
        internal static readonly Dictionary<ulong, List<(LeaderboardEntry_t entry, int[] details)>> downloads = new Dictionary<ulong, List<(LeaderboardEntry_t, int[])>>();
        static ulong lastCall, lastDownload;

        internal static void ReadSettings()
        {
            path = Path.GetFullPath(Environment.GetEnvironmentVariable("STEAM_DATA") ?? "steam.steam.json");
            userName = Environment.GetEnvironmentVariable("STEAM_USER") ?? "Player";
            friendNames = (Environment.GetEnvironmentVariable("STEAM_FRIENDS") ?? "")
                .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        }

        // Reads the file; the signed-in user gets an account (and a stable id) the first time.
        internal static Data Load()
        {
            Data data = File.Exists(path) ? JsonSerializer.Deserialize<Data>(File.ReadAllText(path), json) : new Data();
            if (Me(data) == null)
            {
                // Ids follow the order in which accounts were added to the file: the first gets
                // BaseId + 1, the third BaseId + 3.
                data.Users.Add(new User { Id = BaseId + (ulong)data.Users.Count + 1, Name = userName });
                Save(data);
            }
            return data;
        }

        internal static void Save(Data data)
        {
            // Written aside then moved, so another process never reads half a file.
            string temp = path + "." + Environment.ProcessId + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(data, json));
            File.Move(temp, path, true);
        }

        internal static User Me(Data data)
        {
            // The signed-in user is whoever has the STEAM_USER name in the file, so processes run
            // with the same name share one account.
            return data.Users.Find(u => u.Name == userName);
        }

        internal static bool ChangeUser(Action<User> change)
        {
            if (!running)
                return false;
            Data data = Load();
            change(Me(data));
            Save(data);
            return true;
        }

        internal static Board FindBoard(Data data, SteamLeaderboard_t board)
        {
            ulong i = board.m_SteamLeaderboard;
            // Board handles are positions in the file's list, 1 for the first, so 0 or one past
            // the end finds no board.
            return i >= 1 && i <= (ulong)data.Boards.Count ? data.Boards[(int)i - 1] : null;
        }

        // Best first; equal scores by who got there first.
        internal static List<Entry> Ranked(Board board)
        {
            var sorted = board.Sort == ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending
                ? board.Entries.OrderBy(e => e.Score) : board.Entries.OrderByDescending(e => e.Score);
            return sorted.ThenBy(e => e.Order).ToList();
        }

        internal static List<(LeaderboardEntry_t, int[])> Rows(Data data, Board board, ELeaderboardDataRequest request, int start, int end)
        {
            List<Entry> ranked = Ranked(board);
            ulong me = Me(data).Id;
            int myRank = ranked.FindIndex(e => e.User == me) + 1;
            // Friends are the users in the file whose names are listed in STEAM_FRIENDS, not a
            // Steam friends list; a listed name with no account adds no one.
            HashSet<ulong> friends = data.Users.Where(u => friendNames.Contains(u.Name)).Select(u => u.Id).ToHashSet();
            var rows = new List<(LeaderboardEntry_t, int[])>();
            for (int rank = 1; rank <= ranked.Count; rank++)
            {
                Entry e = ranked[rank - 1];
                bool wanted = request switch
                {
                    ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal => rank >= start && rank <= end,
                    ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser => myRank > 0 && rank >= myRank + start && rank <= myRank + end,
                    ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends => e.User == me || friends.Contains(e.User),
                    // Users is only for DownloadLeaderboardEntriesForUsers.
                    _ => false,
                };
                if (wanted)
                    rows.Add((new LeaderboardEntry_t { m_steamIDUser = new CSteamID(e.User), m_nGlobalRank = rank, m_nScore = e.Score, m_cDetails = e.Details.Length }, e.Details));
            }
            return rows;
        }

        internal static ulong Keep(List<(LeaderboardEntry_t, int[])> rows)
        {
            downloads[++lastDownload] = rows;
            return lastDownload;
        }

        internal static SteamAPICall_t PostResult(object result)
        {
            queue.Add((++lastCall, result.GetType(), result));
            return new SteamAPICall_t(lastCall);
        }

        internal static void PostCallback(object callback)
        {
            queue.Add((0, callback.GetType(), callback));
        }

        internal static void Listen(Type type, Action<object> handler)
        {
            if (!callbacks.TryGetValue(type, out List<Action<object>> handlers))
                callbacks[type] = handlers = new List<Action<object>>();
            handlers.Add(handler);
        }
    }
}
