/*
 * Keeps the HUD's score and car-score texts in step with the static Score class. It subscribes to
 * Score's events in Start and unsubscribes in OnDisable. Each add or subtract event spawns a copy
 * of a floating "+n" or "-n" text prefab and then rereads the total from Score. Highscore events
 * show a banner object for two seconds, at most once until a car-score subtraction re-arms it, and
 * car-highscore events also unlock achievements by difficulty and count. CameraSizeControll's full
 * event drives the HUD animator's "Simplificado" bool.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScoreWindow : MonoBehaviour {

    /// <summary>
    /// Set only by the first Awake; any later copy destroys its own GameObject. HideStatic reaches
    /// the window through this field.
    /// </summary>
    private static ScoreWindow Instance;

    [Header("Score Texts")]
    [SerializeField] private Text scoreText;
    [SerializeField] private Text scoreCarText;

    [Header("Prefabs Canvas Texts")]
    [SerializeField] private GameObject textAddScore;
    [SerializeField] private GameObject textSubScore;
    [SerializeField] private GameObject textAddScoreCar;
    [SerializeField] private GameObject textSubScoreCar;

    [Header("GameObjects Highscore")]
    [SerializeField] private GameObject goHighscore;
    [SerializeField] private GameObject goHighscoreCar;

    [Header("Panel HUD")]
    [SerializeField] private GameObject panelHUD;
    private Animator panelHUDAnim;

    /// <summary>
    /// Guards that stop a banner from being re-shown on every later highscore event;
    /// Score_OnScoreCarSub clears both.
    /// </summary>
    private bool newHighscoreShowned = false;
    private bool newHighscoreCarShowned = false;
    
    private void Awake() {

        if(Instance == null) {
            Instance = this;
        } else {
            Destroy(gameObject);
        }

        // Banners stay hidden until a highscore event beats the stored initial value.
        goHighscore.SetActive(false);
        goHighscoreCar.SetActive(false);
    }

    private void Start() {
        Score.OnHighscoreChanged += Score_OnHighscoreChanged;
        Score.OnHighscoreCarChanged += Score_OnHighscoreCarChanged;
        Score.OnScoreAdd += Score_OnScoreAdd;
        Score.OnScoreSub += Score_OnScoreSub;
        Score.OnScoreCarAdd += Score_OnScoreCarAdd;
        Score.OnScoreCarSub += Score_OnScoreCarSub;
        CameraSizeControll.OnCSCFull += ChangeHUDScorePosition;

        // Events only report changes, so the starting totals are read directly once here.
        scoreText.text = Score.GetScore().ToString();
        scoreCarText.text = Score.GetScoreCar().ToString();
        
        // The animator is optional; ChangeHUDScorePosition does nothing while it is null.
        if(panelHUD != null) {
            panelHUDAnim = panelHUD.GetComponent<Animator>();
        }
    }

    private void OnDisable() {
        Score.OnHighscoreChanged -= Score_OnHighscoreChanged;
        Score.OnHighscoreCarChanged -= Score_OnHighscoreCarChanged;
        Score.OnScoreAdd -= Score_OnScoreAdd;
        Score.OnScoreSub -= Score_OnScoreSub;
        Score.OnScoreCarAdd -= Score_OnScoreCarAdd;
        Score.OnScoreCarSub -= Score_OnScoreCarSub;
        CameraSizeControll.OnCSCFull -= ChangeHUDScorePosition;
    }

    private void Score_OnHighscoreChanged(int value) {
        //Sí el highscore inicial es mayor a 0 y el nuevo highscore es superior y
        //newHighscoreShowned == false para que no imprima goHighscore mas de una vez
        if(Score.HighscoreInitial > 0 && (value > Score.HighscoreInitial) && !newHighscoreShowned) {
            // Example: initial 40, event value 41 shows the banner; a later 42 is ignored because
            // the flag is set. An initial of 0 never shows it.
            goHighscore.SetActive(true);
            newHighscoreShowned = true;
            StartCoroutine(DisableGO(goHighscore, 2f));
        }
    }

    private void Score_OnHighscoreCarChanged(int value) {
        // Classic at 35 or more unlocks both the classic and normal mode achievements, and Normal
        // at 150 or more unlocks hard mode. Each unlock is first checked with GetAchievement so it
        // is requested only once.
        if(GameHandler.Instance.difficulty == Difficulty.Classic) {
            if(value >= 35) {
                bool achievementUnlocked;
                AchievementsManager.GetAchievement("ACH_UNLOCK_CLASSIC_MODE", out achievementUnlocked);
                if(!achievementUnlocked) {
                    AchievementsManager.UnlockAchievement("ACH_UNLOCK_CLASSIC_MODE");
                    AchievementsManager.UnlockAchievement("ACH_UNLOCK_NORMAL_MODE");
                }
            }
        } else if(GameHandler.Instance.difficulty == Difficulty.Normal) {
            if(value >= 150) {
                bool achievementUnlocked;
                AchievementsManager.GetAchievement("ACH_UNLOCK_HARD_MODE", out achievementUnlocked);
                if(!achievementUnlocked) {
                    AchievementsManager.UnlockAchievement("ACH_UNLOCK_HARD_MODE");
                }
            }
        }
        // These checks are separate ifs and ignore difficulty, so a value of 600 checks 500, 200
        // and 50 in turn.
        if(value >= 500) {
            bool achievementUnlocked;
            AchievementsManager.GetAchievement("ACH_500_CARS_MATCH", out achievementUnlocked);
            if(!achievementUnlocked) {
                AchievementsManager.UnlockAchievement("ACH_500_CARS_MATCH");
            }
        }
        if(value >= 200) {
            bool achievementUnlocked;
            AchievementsManager.GetAchievement("ACH_200_CARS_MATCH", out achievementUnlocked);
            if(!achievementUnlocked) {
                AchievementsManager.UnlockAchievement("ACH_200_CARS_MATCH");
            }
        }
        if(value >= 50) {
            bool achievementUnlocked;
            AchievementsManager.GetAchievement("ACH_50_CARS_MATCH", out achievementUnlocked);
            if(!achievementUnlocked) {
                AchievementsManager.UnlockAchievement("ACH_50_CARS_MATCH");
            }
        }
        //Sí el highscoreCar inicial es mayor a 0 y el nuevo highscoreCar es superior y
        //newHighscoreCarShowned == false para que no imprima goHighscoreCar mas de una vez
        if(Score.HighscoreCarInitial > 0 && (value > Score.HighscoreCarInitial) && !newHighscoreCarShowned) {
            goHighscoreCar.SetActive(true);
            newHighscoreCarShowned = true;
            StartCoroutine(DisableGO(goHighscoreCar, 2f));
        }
    }
    /// <summary>
    /// WaitForSeconds counts scaled time, so while Time.timeScale is 0 the object stays active.
    /// </summary>
    private IEnumerator DisableGO(GameObject go, float t = 0f) {
        yield return new WaitForSeconds(t);
        go.SetActive(false);
    }

    private void Score_OnScoreAdd(int value) {
        // The copy spawns at the prefab's own position with no parent; its child Text receives the
        // signed amount.
        GameObject addText = Instantiate(textAddScore, textAddScore.transform.position, Quaternion.identity);
        addText.GetComponentInChildren<Text>().text = "+" + value.ToString();
        // The total is read back from Score rather than computed from value.
        scoreText.text = Score.GetScore().ToString();
    }

    private void Score_OnScoreSub(int value) {
        GameObject subText = Instantiate(textSubScore, textSubScore.transform.position, Quaternion.identity);
        subText.GetComponentInChildren<Text>().text = "-" + value.ToString();
        scoreText.text = Score.GetScore().ToString();
    }

    private void Score_OnScoreCarAdd(int value) {
        GameObject addText = Instantiate(textAddScoreCar, textAddScoreCar.transform.position, Quaternion.identity);
        addText.GetComponentInChildren<Text>().text = "+" + value.ToString();
        scoreCarText.text = Score.GetScoreCar().ToString();
    }

    private void Score_OnScoreCarSub(int value) {
        GameObject subText = Instantiate(textSubScoreCar, textSubScoreCar.transform.position, Quaternion.identity);
        subText.GetComponentInChildren<Text>().text = "-" + value.ToString();
        scoreCarText.text = Score.GetScoreCar().ToString();

        // A car-score subtraction re-arms both highscore banners, so the next beaten highscore
        // shows again.
        newHighscoreShowned = false;
        newHighscoreCarShowned = false;
    }

    void Update() {}

    public static void HideStatic() {
        Instance.gameObject.SetActive(false);
    }

    /// <summary>
    /// The bool passes straight into the animator parameter: true switches the HUD to the
    /// simplified layout, and false switches it back.
    /// </summary>
    private void ChangeHUDScorePosition(bool value) {
        //Si pase a simplificado será verdadero
        if(panelHUDAnim == null) return;
        
        panelHUDAnim.SetBool("Simplificado", value);
    }
}
