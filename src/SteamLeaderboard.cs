using UnityEngine;
using Steamworks;

public class SteamLeaderboard : MonoBehaviour
{
    public delegate void LeaderboardDownloadEntry(LeaderboardEntry_t entry);
    public static event LeaderboardDownloadEntry OnLeaderboardDownloadEntry;

    public static SteamLeaderboard instance;

    // True once the board named by Initialize is found; LeaderboardManager polls it.
    public static bool s_initialized;

    private static SteamLeaderboard_t s_currentLeaderboard;

    // One CallResult a kind: a new call drops the result of the previous one still waiting,
    // so a quick change of board or range never mixes rows.
    private static readonly CallResult<LeaderboardFindResult_t> findResult = CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFound);
    private static readonly CallResult<LeaderboardScoreUploaded_t> uploadResult = CallResult<LeaderboardScoreUploaded_t>.Create();
    private static readonly CallResult<LeaderboardScoresDownloaded_t> downloadResult = CallResult<LeaderboardScoresDownloaded_t>.Create(OnLeaderboardDownloaded);

    private void Awake()
    {
        // The first instance persists across scene loads and any later copy destroys itself.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    public void Initialize(string name)
    {
        s_initialized = false;
        findResult.Set(SteamUserStats.FindOrCreateLeaderboard(name, ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending, ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric));
    }

    public void ResetCurrentLB()
    {
        s_initialized = false;
        s_currentLeaderboard = default;
    }

    public static void UpdateScore(int score)
    {
        if (!s_initialized)
            return;
        // Steam keeps the better of this and the stored score; nothing waits for the answer.
        uploadResult.Set(SteamUserStats.UploadLeaderboardScore(s_currentLeaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, score, null, 0));
    }

    public void FillLeaderboardGlobal(ELeaderboardDataRequest request)
    {
        Download(request, 1, 10);
    }

    public void FillLeaderboardGlobalAroundUser(ELeaderboardDataRequest request)
    {
        Download(request, -4, 5);
    }

    public void FillLeaderboardFriends(ELeaderboardDataRequest request)
    {
        // Steam ignores the range for friends: it gives them all.
        Download(request, 0, 0);
    }

    private static void Download(ELeaderboardDataRequest request, int start, int end)
    {
        if (!s_initialized)
            return;
        downloadResult.Set(SteamUserStats.DownloadLeaderboardEntries(s_currentLeaderboard, request, start, end));
    }

    private static void OnLeaderboardFound(LeaderboardFindResult_t result, bool ioFailure)
    {
        if (ioFailure || result.m_bLeaderboardFound == 0)
            return;
        s_currentLeaderboard = result.m_hSteamLeaderboard;
        s_initialized = true;
    }

    private static void OnLeaderboardDownloaded(LeaderboardScoresDownloaded_t result, bool ioFailure)
    {
        if (ioFailure)
            return;
        // Steam hands the rows back in rank order.
        for (int i = 0; i < result.m_cEntryCount; i++)
        {
            SteamUserStats.GetDownloadedLeaderboardEntry(result.m_hSteamLeaderboardEntries, i, out LeaderboardEntry_t entry, null, 0);
            OnLeaderboardDownloadEntry?.Invoke(entry);
        }
    }
}
