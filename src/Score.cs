/*
 * Keeps one match's running score and car count, and the best of each for the chosen difficulty.
 * InitializeStatic must run first: it zeroes both counts, builds the PlayerPrefs keys and loads
 * the records. Each add raises its event, and when a count passes its record, it stores and saves
 * the new record at once and raises the record event. Removals only lower the count and raise
 * their own event.
 */
using UnityEngine;

// Points, cars and the records of the match's difficulty; the HUD listens to its events.
public static class Score
{
    public delegate void ScoreChanged(int value);
    public static event ScoreChanged OnScoreAdd;
    public static event ScoreChanged OnScoreSub;
    public static event ScoreChanged OnScoreCarAdd;
    public static event ScoreChanged OnScoreCarSub;
    public static event ScoreChanged OnHighscoreChanged;
    public static event ScoreChanged OnHighscoreCarChanged;

    private static int score;
    private static int scoreCar;
    private static int highscore;
    private static int highscoreCar;
    private static string keyHighscore;
    private static string keyHighscoreCar;

    // The records as they were when the match began, to tell whether this match beat them.
    public static int HighscoreInitial { get; private set; }
    public static int HighscoreCarInitial { get; private set; }

    public static void InitializeStatic(Difficulty difficulty)
    {
        // One key a record and a difficulty, as the leaderboards are per difficulty too.
        keyHighscore = "Highscore" + difficulty;
        keyHighscoreCar = "HighscoreCar" + difficulty;
        score = 0;
        scoreCar = 0;
        // A key that was never saved reads as 0, so on a new difficulty any score above 0 sets a
        // record.
        highscore = PlayerPrefs.GetInt(keyHighscore, 0);
        highscoreCar = PlayerPrefs.GetInt(keyHighscoreCar, 0);
        HighscoreInitial = highscore;
        HighscoreCarInitial = highscoreCar;
    }

    public static int GetScore() { return score; }
    public static int GetScoreCar() { return scoreCar; }
    public static int GetHighscore() { return highscore; }
    public static int GetHighscoreCar() { return highscoreCar; }

    public static void AddScore(int value)
    {
        score += value;
        // The event carries the amount added, not the total; listeners read the total with
        // GetScore.
        OnScoreAdd?.Invoke(value);
        // Only a strictly higher score is saved: with record 120, a score of 115 plus 10 gives
        // 125, which saves 125 and raises OnHighscoreChanged(125), while reaching exactly 120
        // saves nothing.
        if (score > highscore)
        {
            highscore = score;
            PlayerPrefs.SetInt(keyHighscore, highscore);
            PlayerPrefs.Save();
            OnHighscoreChanged?.Invoke(highscore);
        }
    }

    public static void RemoveScore(int value)
    {
        // The record stays where it is even when the score falls below it.
        score -= value;
        OnScoreSub?.Invoke(value);
    }

    public static void AddScoreCar()
    {
        scoreCar++;
        OnScoreCarAdd?.Invoke(1);
        if (scoreCar > highscoreCar)
        {
            highscoreCar = scoreCar;
            PlayerPrefs.SetInt(keyHighscoreCar, highscoreCar);
            PlayerPrefs.Save();
            OnHighscoreCarChanged?.Invoke(highscoreCar);
        }
    }

    public static void RemoveScoreCar()
    {
        scoreCar--;
        OnScoreCarSub?.Invoke(1);
    }
}
