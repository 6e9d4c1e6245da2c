// LeaderboardManager casts ints to it: Car is 0, Points is 1.
public enum LeaderboardType
{
    Car,
    Points
}
