using UnityEngine;

public class GameHandler : MonoBehaviour
{
    public static GameHandler Instance;
    public delegate void DeadEvent();
    public static event DeadEvent OnDeadEvent;

    public delegate void PauseEvent();
    public static event PauseEvent OnPause;
    public static event PauseEvent OnResume;

    private InputMaster input;
    private HeadController headController;
    private int qttCellsGrid;

    [SerializeField] private Vector2 grid = new Vector2(20, 10);
    public Vector2 Grid => grid;

    public bool prioritizePerformance = false;

    public Difficulty difficulty = Difficulty.Normal;

    [Header("Audio")]
    public AudioSource bgMusic;
    [SerializeField] private AudioClip[] bgMusicClips;

    [Header("Grid")]
    public GameObject gridGO;

    [Header("Leaderboard")]
    public LeaderboardManager leaderboardManager;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            // Destroy takes effect at the end of the frame, so a duplicate still runs the rest of
            // Awake, including clearing the events.
            Destroy(gameObject);
        }

        // Static events outlive the scene; clearing them drops handlers left by objects from a
        // previously loaded scene.
        OnDeadEvent = null;
        OnPause = null;
        OnResume = null;
        input = new InputMaster();
        input.UI.Pause.performed += ctx => ControlPause();
        Score.InitializeStatic(difficulty);
        headController = FindObjectOfType<HeadController>();
    }

    private void Start()
    {
        if (bgMusic != null && bgMusicClips.Length > 0)
        {
            bgMusic.clip = bgMusicClips[Random.Range(0, bgMusicClips.Length)];
            // Done in Start so SoundManager.Awake has already set Instance when SoundManager is in
            // this scene or persisted from an earlier one.
            SoundManager.Instance.PlayBackgroundMusic(bgMusic);
        }

        // With the default 20 x 10 grid this is 21 * 11 = 231 cells.
        qttCellsGrid = (int)((grid.x + 1) * (grid.y + 1)); // +1 para os vértices
    }

    private void OnEnable()
    {
        input.Enable();
    }

    private void OnDisable()
    {
        input.Disable();
    }

    private void Update()
    {

        // The head counts as one cell, and each child as one more.
        int countCells = 1;
        if (HeadController.Instance.childList != null)
        {
            countCells += HeadController.Instance.childList.Count;
        }

        // The count reaches or passes the cells (Hard grows by three); the Alive check keeps the
        // win from firing again once state is Dead.
        if (countCells >= qttCellsGrid && HeadController.Instance.state == StateSnake.Alive)
        {
            HeadController.Instance.state = StateSnake.Dead;
            GameWin();
        }
    }

  
    /// <summary>
    /// While the shield is active, a death only consumes the shield. Otherwise the death event
    /// fires before HeadController.Dead runs.
    /// </summary>
    public static void SnakeDied()
    {
        // Se o jogador já estiver morto, não faça nada.
        if (HeadController.Instance.state == StateSnake.Dead) 
        {
            return;
        }

        // Se o jogador tiver um escudo, ao invés de morrer, use o escudo.
        if (HeadController.Instance.shield.ShieldActive)
        {
            HeadController.Instance.shield.UseShield();
            return;
        }

        // Chame o evento de morte
        OnDeadEvent?.Invoke();
        HeadController.Instance.Dead();
        ShakeCamera.Instance.Shake();

        // Se o placar ultrapassa o highscore, abra o janela de nova conquista em GameOver Window
        bool highscore = false;
        bool highscoreCar = false;

        if (Score.GetHighscore() > Score.HighscoreInitial)
        {
            highscore = true;
        }
        if (Score.GetHighscoreCar() > Score.HighscoreCarInitial)
        {
            highscoreCar = true;
        }

        GameOverWindow.ShowStatic(highscore, highscoreCar);

        // Esconda a janela de pontuação (game over ficará visível no lugar) e pare de tocar a música.
        ScoreWindow.HideStatic();
        SoundManager.Instance.StopBackgroundMusic(0.5f);
    }

    public static void GameWin()
    {
        HeadController.Instance.state = StateSnake.Dead;

        // Se o placar ultrapassa o highscore, abra o janela de nova conquista em GameOver Window
        bool highscore = false;
        bool highscoreCar = false;

        if (Score.GetHighscore() > Score.HighscoreInitial)
        {
            highscore = true;
        }
        if (Score.GetHighscoreCar() > Score.HighscoreCarInitial)
        {
            highscoreCar = true;
        }

        WinWindow.ShowStatic(highscore, highscoreCar);
        ScoreWindow.HideStatic();
    }

    private void ControlPause()
    {
        // Se o jogador não estiver andando, não tente pausar.
        if (HeadController.Instance.state != StateSnake.Alive)
        {
            return;
        }

        // Se o jogo estiver pausado, retome o jogo
        if (IsGamePaused())
        {
            ResumeGame();
        }
        else
        {
            // Se não, pause o jogo
            PauseGame();
        }
    }

    public static void ResumeGame()
    {
        PauseWindow.HideStatic();
        Time.timeScale = 1f;
        OnResume?.Invoke();
    }

    public static void PauseGame()
    {
        PauseWindow.ShowStatic();
        Time.timeScale = 0f;
        OnPause?.Invoke();
    }

    /// <summary>
    /// Paused means exactly timeScale 0, so any other code that sets timeScale to 0 also counts as
    /// paused.
    /// </summary>
    public static bool IsGamePaused()
    {
        return Time.timeScale == 0f;
    }

    private void OnDestroy()
    {
        // Restores time so a scene left from the pause menu does not start frozen.
        Time.timeScale = 1f;
    }
}
