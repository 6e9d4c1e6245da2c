using UnityEngine;

public class GameOverWindow : MonoBehaviour
{
    private static GameOverWindow Instance;

    [Header("GameObjects Highscore")]
    [SerializeField] private GameObject goHighscore;
    [SerializeField] private GameObject goHighscoreCar;

    protected virtual void Awake()
    {
        // Instance is known before the window hides, so it can start hidden.
        Instance = this;
        gameObject.SetActive(false);
    }

    public static void ShowStatic(bool highscore, bool highscoreCar)
    {
        Instance.Show(highscore, highscoreCar);
    }

    protected void Show(bool highscore, bool highscoreCar)
    {
        gameObject.SetActive(true);
        goHighscore.SetActive(highscore);
        goHighscoreCar.SetActive(highscoreCar);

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
