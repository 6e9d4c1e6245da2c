using UnityEngine;
using Steamworks;

public class SteamAchievements : MonoBehaviour
{
	public static SteamAchievements instance;

	private void Awake()
	{
		// as we have no inspector we manage singletone as it is
		if (instance == null)
		{
			// The first instance persists across scene loads and any later copy destroys itself.
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			if (instance != this)
				Destroy(gameObject);
		}
	}

	public void ResetAchievement()
	{
		if (!SteamManager.Initialized) return;

		// Passing true resets achievements as well as stats; stats are then requested again so
		// local values catch up.
		SteamUserStats.ResetAllStats(true);
		SteamUserStats.RequestCurrentStats();
	}

	public void UnlockAchievement(string id)
	{
		if (!SteamManager.Initialized) return;
		//Unlocks specific achievement with it's id
		SteamUserStats.SetAchievement(id);
		// SetAchievement only changes the value locally, and StoreStats sends it to Steam.
		SteamUserStats.StoreStats();
	}

	public void GetAchievement(string id, out bool result)
	{
		if (!SteamManager.Initialized) 
		{
			// Without Steam every achievement reads as locked.
			result = false;
			return;
		}
		//Gets specific achievement state
		SteamUserStats.GetAchievement(id, out result);
	}

	public void SetStat(string id, int value)
	{
		if (!SteamManager.Initialized) return;
		//Sets specific stat amount
		SteamUserStats.SetStat(id, value);
		SteamUserStats.StoreStats();
	}
}
