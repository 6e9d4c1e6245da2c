using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Steamworks;

public class LeaderboardManager : MonoBehaviour
{
	InputMaster input;

	#region Events

	/// <summary>
	/// Event used to invoke when the ranking is generated
	/// </summary>
	public delegate void LBChanged();

	/// <summary>
	/// Event used to invoke when the ranking is generated
	/// </summary>
	public static event LBChanged OnLBChanged;

	#endregion

	#region Variables

	//Players list
	List<GameObject> listPlayersUI = new();

	//UI GameObject prefab
	[SerializeField] GameObject GOPlayerUI;

	//GameObeject parent UI
	[SerializeField] GameObject GOContentPlayersLeaderboard;

	//Leaderboard Type
	public LeaderboardType rkType;

	//Leaderboard Range
	public LeaderboardRange rkRange;

	//Difficulty variable for the leaderboard name, default Hard
	Difficulty diff = Difficulty.Hard;

	//Flag that tells if it's in the main menu or ingame
	[SerializeField] bool inMainMenu;

	//The fill still running, stopped when a new one starts
	Coroutine fillLeaderboard;

	#endregion

	private void OnEnable()
	{
		// Clearing the static event here drops every subscriber, including those from other
		// LeaderboardManager instances, so listeners must subscribe after this object is enabled.
		OnLBChanged = null;
		// Awake creates input before the first OnEnable, so input is never null here.
		input.Enable();

		// Subscribed on enable and removed on disable, so a disabled screen never spawns rows from
		// downloaded entries.
		SteamLeaderboard.OnLeaderboardDownloadEntry += FillUI;

		ResetValues();

		// Outside the main menu the screen uploads both leaderboards as soon as it appears.
		if (inMainMenu == false)
			StartCoroutine(UpdateScores());
	}

	void ResetValues()
	{
		rkType = LeaderboardType.Car;
		rkRange = LeaderboardRange.Global;

		// The presence of SteamAchievements is used as the gate for every SteamLeaderboard call in
		// this class.
		if (SteamAchievements.instance)
			SteamLeaderboard.instance.ResetCurrentLB();
	}

	private void OnDisable()
	{
		input.Disable();
		SteamLeaderboard.OnLeaderboardDownloadEntry -= FillUI;
	}

	private void Awake()
	{
		//Setting the RectTransform if it's Ingame
		if (inMainMenu == false)
		{
			// Zero anchored position and zero size delta make the panel fill its parent exactly
			// when it is placed in game.
			this.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			this.transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
		}

		#region Input

		// Each key action only steps one place and does nothing at the end of its range, so there
		// is no wrap-around.
		input = new InputMaster();
		input.Player.NextRkType.performed += ctx => ChangeToNextRkType();
		input.Player.BeforeRkType.performed += ctx => ChangeToBeforeRkType();
		input.Player.NextRkRange.performed += ctx => ChangeToNextRkRange();
		input.Player.BeforeRkRange.performed += ctx => ChangeToBeforeRkRange();

		#endregion
	}

	/// <summary>
	/// Method called to initialize the SteamLeaderboardManager
	/// keeping the lb that is being viewed 
	/// </summary>
	public void Initialize()
	{
		ResetValues();

		if (SteamAchievements.instance)
		{
			//Get the difficulty from the savegame
			diff = GameHandler.Instance.difficulty;
			//Initialize the leaderboard manager with the current Difficulty
			SteamLeaderboard.instance.Initialize("LB_Car_" + diff.ToString());
			// FillLeaderboard polls for the leaderboard to finish initializing, so it has to start
			// after the Initialize call.
			RestartFill();
		}
	}

	/// <summary>
	/// Method called to initialize the SteamLeaderboardManager
	/// resetting the lb that is being viewed 
	/// </summary>
	public void Initialize(int difficulty)
	{
		ResetValues();

		if (SteamAchievements.instance)
		{
			//Get the difficulty from LeaderboardUI
			diff = (Difficulty)difficulty;
			//Initialize the leaderboard manager with the current Difficulty
			SteamLeaderboard.instance.Initialize("LB_Car_" + diff.ToString());
			RestartFill();
		}
	}

	/// <summary>
	/// Method called to update to the steam leaderboard
	/// </summary>
	public static void UpdateScore(int score)
	{
		if (SteamAchievements.instance)
			SteamLeaderboard.UpdateScore(score);
	}

	/// <summary>
	/// Method called to refresh the LB after change the LB Range
	/// </summary>
	public void SetrkRange(int range)
	{
		// Picking the range already shown does nothing, so there is no repeated download.
		if ((int)rkRange == range)
			return;

		rkRange = (LeaderboardRange)range;
		RestartFill();
	}

	/// <summary>
	/// Stops the fill still waiting for its leaderboard, so its rows never join the new one's
	/// </summary>
	void RestartFill()
	{
		if (fillLeaderboard != null)
			StopCoroutine(fillLeaderboard);
		fillLeaderboard = StartCoroutine(FillLeaderboard());
	}

	/// <summary>
	/// Method called to refresh the LB after change the LB Type
	/// </summary>
	public void SetrkType(int type)
	{
		if ((int)rkType == type)
			return;

		rkType = (LeaderboardType)type;

		if (SteamAchievements.instance)
		{
			// The type picks the name prefix, LB_Car_ or LB_Score_, and the selected difficulty
			// gives the suffix; for example Points on Hard gives LB_Score_Hard.
			SteamLeaderboard.instance.ResetCurrentLB();
			if (rkType == LeaderboardType.Car)
				SteamLeaderboard.instance.Initialize("LB_Car_" + diff.ToString());
			else
				SteamLeaderboard.instance.Initialize("LB_Score_" + diff.ToString());
		}
		RestartFill();
	}

	/// <summary>
	/// Method called to updates the scores from all leaderboards when it's the victory screen
	/// </summary>
	public IEnumerator UpdateScores()
	{
		if (SteamAchievements.instance)
		{
			#region First LB

			rkType = LeaderboardType.Car;
			rkRange = LeaderboardRange.Global;
			SteamLeaderboard.instance.ResetCurrentLB();

			//Get the difficulty from the savegame
			diff = GameHandler.Instance.difficulty;

			//Initialize the leaderboard manager with the current Difficulty, first LB
			SteamLeaderboard.instance.Initialize("LB_Car_" + diff.ToString());
			// Polls every 0.1 s for up to 20 tries, about 2 s, then goes on even if initialization
			// has not finished.
			for (int i = 0; i < 20; i++)
			{
				yield return new WaitForSeconds(.1f);
				if (SteamLeaderboard.s_initialized == true) { break; }
			}

			//Sets the current player's highscore to upload
			if (inMainMenu == false)
			{
				// rkType was just set to Car, so only the car highscore is uploaded here.
				if (rkType == LeaderboardType.Car)
					UpdateScore(Score.GetHighscoreCar());
				else
					UpdateScore(Score.GetHighscore());
			}

			#endregion

			#region Second LB

			// The second upload needs its own reset and initialize, because only one leaderboard
			// is current at a time.
			rkType = LeaderboardType.Points;
			rkRange = LeaderboardRange.Global;
			SteamLeaderboard.instance.ResetCurrentLB();

			//Initialize the leaderboard manager with the current Difficulty and second LB
			SteamLeaderboard.instance.Initialize("LB_Score_" + diff.ToString());
			for (int i = 0; i < 20; i++)
			{
				yield return new WaitForSeconds(.1f);
				if (SteamLeaderboard.s_initialized == true) { break; }
			}

			//Sets the current player's highscore to upload
			if (inMainMenu == false)
			{
				// rkType is Points here, so the point highscore goes to LB_Score_.
				if (rkType == LeaderboardType.Car)
					UpdateScore(Score.GetHighscoreCar());
				else
					UpdateScore(Score.GetHighscore());
			}
			#endregion
		}
	}

	/// <summary>
	/// Method that fills the ranking by choosing the correct filter to popule the leaderboards
	/// </summary>
	public IEnumerator FillLeaderboard()
	{
		// Subscribers are told before the old rows are cleared and before any new download starts.
		if (OnLBChanged != null)
		{
			//Invoke the changed LB event
			OnLBChanged();
		}

		//Clear the ranking list
		ClearRankUI();

		if (SteamAchievements.instance)
		{
			//Wait until the Steam LB initializes
			for (int i = 0; i < 20; i++)
			{
				yield return new WaitForSeconds(.1f);
				if (SteamLeaderboard.s_initialized == true) { break; }
			}

			//Sets the current player's highscore to upload
			if (inMainMenu == false)
			{
				// While in game every refresh also uploads the highscore that matches the type
				// being viewed.
				if (rkType == LeaderboardType.Car)
					UpdateScore(Score.GetHighscoreCar());
				else
					UpdateScore(Score.GetHighscore());
			}
		}
		//This way the coroutuine will be executed on the next frame
		yield return new WaitForEndOfFrame();

		//Chooses the wished filter for the leaderboard
		switch (rkRange)
		{
			//Global
			case LeaderboardRange.Global:
				FillLeaderboardGlobal();
				break;
			//Around current player
			case LeaderboardRange.Local:
				FillLeaderboardGlobalAroundUser();
				break;
			//Just around friends
			case LeaderboardRange.Friends:
				FillLeaderboardFriends();
				break;
		}
	}

	/// <summary>
	/// Method that fills the leaderboard with the players around the local player
	/// </summary>
	void FillLeaderboardGlobalAroundUser()
	{
		if (SteamAchievements.instance)
		{
			SteamLeaderboard.instance.FillLeaderboardGlobalAroundUser(ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser);
		}
	}

	/// <summary>
	/// Method that fills the global leaderboard
	/// </summary>
	void FillLeaderboardGlobal()
	{
		if (SteamAchievements.instance)
		{
			SteamLeaderboard.instance.FillLeaderboardGlobal(ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal);
		}
	}

	/// <summary>
	/// Method that fills the leaderboard with the local player's friends
	/// </summary>
	void FillLeaderboardFriends()
	{
		if (SteamAchievements.instance)
		{
			SteamLeaderboard.instance.FillLeaderboardFriends(ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends);
		}
	}

	/// <summary>
	/// Method that fills the ranking with the UI
	/// </summary>
	void FillUI(LeaderboardEntry_t leaderboardEntry)
	{
		//Instantiate the UI Player
		GameObject instantiatedPlayerUI = Instantiate(GOPlayerUI, GOContentPlayersLeaderboard.transform);

		//Assigns the player rank
		Helper.FindInChildren(instantiatedPlayerUI, "RankText").GetComponent<Text>().text = leaderboardEntry.m_nGlobalRank.ToString();
		//Assigns the player name
		Helper.FindInChildren(instantiatedPlayerUI, "NameText").GetComponent<Text>().text = SteamFriends.GetFriendPersonaName(leaderboardEntry.m_steamIDUser).ToString();
		//Assigns the player score
		Helper.FindInChildren(instantiatedPlayerUI, "PointsText").GetComponent<Text>().text = leaderboardEntry.m_nScore.ToString();

		//Adds the player information on the LeaderboardList
		listPlayersUI.Add(instantiatedPlayerUI);
	}

	/// <summary>
	/// Method called to clear the ranking 
	/// </summary>
	void ClearRankUI()
	{
		int amount = listPlayersUI.Count;

		if (amount <= 0)
			return;

		for (int i = 0; i < amount; i++)
		{
			// Always taking index 0, for the count saved before the loop, empties the list without
			// index shifts.
			GameObject playerUI = listPlayersUI[0];
			listPlayersUI.RemoveAt(0);
			Destroy(playerUI);
		}
	}

	#region Keyboard Input Changes

	/// <summary>
	/// Change the type o Leaderboard to the next one with the F2
	/// </summary>
	void ChangeToNextRkType()
	{
		switch (rkType)
		{
			case LeaderboardType.Car:
				SetrkType((int)LeaderboardType.Points);
				break;
		}
	}

	/// <summary>
	/// Change the type o Leaderboard to before one with the F1
	/// </summary>
	void ChangeToBeforeRkType()
	{
		switch (rkType)
		{
			case LeaderboardType.Points:
				SetrkType((int)LeaderboardType.Car);
				break;
		}
	}

	/// <summary>
	/// Change the filter o the Leaderboard to the next one with the F4
	/// </summary>
	void ChangeToNextRkRange()
	{
		switch (rkRange)
		{
			case LeaderboardRange.Global:
				// Friends is last, so this key does nothing there.
				SetrkRange((int)LeaderboardRange.Local);
				break;
			case LeaderboardRange.Local:
				SetrkRange((int)LeaderboardRange.Friends);
				break;
		}
	}

	/// <summary>
	/// Change the filter o the Leaderboard to before one with the F3
	/// </summary>
	void ChangeToBeforeRkRange()
	{
		switch (rkRange)
		{
			case LeaderboardRange.Local:
				// Global is first, so this key does nothing while Global is shown.
				SetrkRange((int)LeaderboardRange.Global);
				break;
			case LeaderboardRange.Friends:
				SetrkRange((int)LeaderboardRange.Local);
				break;
		}
	}

	#endregion
}
