// LeaderboardManager casts ints to it: Global 0, Local 1, Friends 2.
public enum LeaderboardRange
{
    Global,
    Local,
    Friends
}
