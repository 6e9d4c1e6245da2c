using UnityEngine;

// The win window shows the records and the board as the game-over one does.
public class WinWindow : GameOverWindow
{
    private static WinWindow Instance;

    protected override void Awake()
    {
        // Instance is known before the window hides, so it can start hidden.
        Instance = this;
        gameObject.SetActive(false);
    }

    public static new void ShowStatic(bool highscore, bool highscoreCar)
    {
        Instance.Show(highscore, highscoreCar);
    }
}
