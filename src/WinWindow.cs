using UnityEngine;

public class WinWindow : MonoBehaviour
{
    private static WinWindow Instance;

    [Header("GameObjects Highscore")]
    [SerializeField] private GameObject goHighscore;
    [SerializeField] private GameObject goHighscoreCar;

    private void Awake()
    {
        // Instance is known before the window hides, so it can start hidden.
        Instance = this;
        gameObject.SetActive(false);
    }

    public static void ShowStatic(bool highscore, bool highscoreCar)
    {
        Instance.gameObject.SetActive(true);
        Instance.goHighscore.SetActive(highscore);
        Instance.goHighscoreCar.SetActive(highscoreCar);

        // The in-game board uploads both records when enabled, then lists this difficulty's board;
        // a scene may have none.
        LeaderboardManager leaderboard = GameHandler.Instance.leaderboardManager;
        if (leaderboard != null)
        {
            leaderboard.gameObject.SetActive(true);
            leaderboard.Initialize();
        }
    }
}
