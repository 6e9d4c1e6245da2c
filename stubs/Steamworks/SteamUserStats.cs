// Stand-in for Steamworks.NET (Steam API wrapper): SteamUser, SteamFriends and SteamUserStats (achievements, stats, leaderboards).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Steamworks
{
    public static class SteamUser
    {
        public static CSteamID GetSteamID()
        {
            return LocalSteam.running ? new CSteamID(LocalSteam.Me(LocalSteam.Load()).Id) : new CSteamID(0);
        }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            return LocalSteam.running ? LocalSteam.Me(LocalSteam.Load()).Name : "";
        }

        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            if (!LocalSteam.running)
                return "";
            return LocalSteam.Load().Users.Find(u => u.Id == steamIDFriend.m_SteamID)?.Name ?? "[unknown]";
        }

        // The overlay opens at once here; nobody is there to close it, so only the opening is posted.
        public static void ActivateGameOverlay(string pchDialog)
        {
            // The dialog name is ignored; every call posts the same opened callback.
            if (LocalSteam.running)
                LocalSteam.PostCallback(new GameOverlayActivated_t { m_bActive = 1 });
        }
    }

    public static class SteamUserStats
    {
        // Steam has the user's stats once running, so this only says whether it is.
        public static bool RequestCurrentStats()
        {
            return LocalSteam.running;
        }

        // Every change is already in the file.
        public static bool StoreStats()
        {
            // No UserStatsStored_t callback is posted here, unlike Steam after StoreStats.
            return LocalSteam.running;
        }

        public static bool SetAchievement(string pchName)
        {
            // Any name is accepted and saved; Steam returns false for an achievement not set up
            // for the app.
            return LocalSteam.ChangeUser(u => u.Achievements.Add(pchName));
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = LocalSteam.running && LocalSteam.Me(LocalSteam.Load()).Achievements.Contains(pchName);
            return LocalSteam.running;
        }

        public static bool SetStat(string pchName, int nData)
        {
            // Any stat name is accepted; Steam returns false for a stat not set up for the app or
            // of another type.
            return LocalSteam.ChangeUser(u => u.Stats[pchName] = nData);
        }

        public static bool GetStat(string pchName, out int pData)
        {
            pData = 0;
            if (LocalSteam.running)
                LocalSteam.Me(LocalSteam.Load()).Stats.TryGetValue(pchName, out pData);
            return LocalSteam.running;
        }

        public static bool ResetAllStats(bool bAchievementsToo)
        {
            return LocalSteam.ChangeUser(u =>
            {
                u.Stats.Clear();
                if (bAchievementsToo)
                    u.Achievements.Clear();
            });
        }

        public static SteamAPICall_t FindOrCreateLeaderboard(string pchLeaderboardName, ELeaderboardSortMethod eLeaderboardSortMethod, ELeaderboardDisplayType eLeaderboardDisplayType)
        {
            if (!LocalSteam.running)
                return SteamAPICall_t.Invalid;
            LocalSteam.Data data = LocalSteam.Load();
            int i = data.Boards.FindIndex(b => b.Name == pchLeaderboardName);
            if (i < 0)
            {
                data.Boards.Add(new LocalSteam.Board { Name = pchLeaderboardName, Sort = eLeaderboardSortMethod, Display = eLeaderboardDisplayType });
                LocalSteam.Save(data);
                i = data.Boards.Count - 1;
            }
            return LocalSteam.PostResult(new LeaderboardFindResult_t { m_hSteamLeaderboard = new SteamLeaderboard_t((ulong)i + 1), m_bLeaderboardFound = 1 });
        }

        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
        {
            if (!LocalSteam.running)
                return SteamAPICall_t.Invalid;
            LocalSteam.Data data = LocalSteam.Load();
            LocalSteam.Board board = LocalSteam.FindBoard(data, hSteamLeaderboard);
            if (board == null)
                return SteamAPICall_t.Invalid;
            ulong me = LocalSteam.Me(data).Id;
            LocalSteam.Entry entry = board.Entries.Find(e => e.User == me);
            int previous = entry == null ? 0 : LocalSteam.Ranked(board).IndexOf(entry) + 1;
            bool better = entry == null || eLeaderboardUploadScoreMethod == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate
                || (board.Sort == ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending ? nScore < entry.Score : nScore > entry.Score);
            bool changed = entry == null || (better && nScore != entry.Score);
            if (better)
            {
                if (entry == null)
                    board.Entries.Add(entry = new LocalSteam.Entry { User = me });
                // A new score takes its place among equal ones from when it was set.
                if (changed)
                    entry.Order = ++data.Order;
                entry.Score = nScore;
                // Details aren't capped here, while Steam keeps at most 64; a null array stores
                // none.
                entry.Details = (pScoreDetails ?? new int[0]).Take(cScoreDetailsCount).ToArray();
                LocalSteam.Save(data);
            }
            return LocalSteam.PostResult(new LeaderboardScoreUploaded_t
            {
                m_bSuccess = 1,
                m_hSteamLeaderboard = hSteamLeaderboard,
                m_nScore = nScore,
                m_bScoreChanged = (byte)(changed ? 1 : 0),
                m_nGlobalRankNew = LocalSteam.Ranked(board).IndexOf(entry) + 1,
                m_nGlobalRankPrevious = previous,
            });
        }

        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd)
        {
            if (!LocalSteam.running)
                return SteamAPICall_t.Invalid;
            LocalSteam.Data data = LocalSteam.Load();
            LocalSteam.Board board = LocalSteam.FindBoard(data, hSteamLeaderboard);
            if (board == null)
                return SteamAPICall_t.Invalid;
            var rows = LocalSteam.Rows(data, board, eLeaderboardDataRequest, nRangeStart, nRangeEnd);
            return LocalSteam.PostResult(new LeaderboardScoresDownloaded_t
            {
                m_hSteamLeaderboard = hSteamLeaderboard,
                m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t(LocalSteam.Keep(rows)),
                m_cEntryCount = rows.Count,
            });
        }

        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
        {
            pLeaderboardEntry = default;
            if (!LocalSteam.downloads.TryGetValue(hSteamLeaderboardEntries.m_SteamLeaderboardEntries, out List<(LeaderboardEntry_t entry, int[] details)> rows)
                || index < 0 || index >= rows.Count)
                return false;
            pLeaderboardEntry = rows[index].entry;
            if (pDetails != null)
                Array.Copy(rows[index].details, pDetails, Math.Min(Math.Min(cDetailsMax, pDetails.Length), rows[index].details.Length));
            return true;
        }
    }
}
