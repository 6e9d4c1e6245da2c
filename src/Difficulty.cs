// LeaderboardUI passes the difficulty as an int, so the order is fixed.
public enum Difficulty
{
    Classic,
    Normal,
    Hard
}
