// Hands the game's achievement and stat calls on to SteamAchievements; without it (no Steam
// object in the scene) nothing happens and every achievement reads as locked.
public static class AchievementsManager
{
    public static void UnlockAchievement(string id)
    {
        if (SteamAchievements.instance)
            SteamAchievements.instance.UnlockAchievement(id);
    }

    public static void SetStat(string id, int value)
    {
        if (SteamAchievements.instance)
            SteamAchievements.instance.SetStat(id, value);
    }

    public static void GetAchievement(string id, out bool result)
    {
        result = false;
        if (SteamAchievements.instance)
            SteamAchievements.instance.GetAchievement(id, out result);
    }
}
