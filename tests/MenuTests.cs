/*
 * Plays scripted runs through the Play base class and checks the menu side of the game:
 * leaderboard uploads and paging, achievements and stats, the loading screen, objects kept across
 * scene loads, and a few in-game effects. Run takes commands such as place, key, wait, send and
 * load, and Read returns the text of a named readout that the asserts compare. Die and Menu let
 * one test chain several users: each step switches user first, so a run's records go to that user
 * and the menu then reads all of them back.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : Play
{
    // One run as the user: takes `ores` ore on the way up, then dies off the map.
    void Die(string user, int ores)
    {
        // When a host exists, the previous run must have logged no engine errors before the user
        // changes.
        if (Host != null) Assert.Empty(Engine.Errors);
        User(user);
        Start();
        // Ores are placed in the head's column at rows 7, 8 and upward, so it eats each one on its
        // way up.
        for (int i = 0; i < ores; i++) Run("place ore 10 " + (7 + i));
        Run("key space", "wait 4");
        Assert.Equal("Dead", Read("state"));
    }

    void Menu(string user = "Player", string friends = "")
    {
        if (Host != null) Assert.Empty(Engine.Errors);
        User(user, friends);
        Start(null);
        // Initialize is sent by hand with 1, and the second's wait lets the board fill before any
        // Read.
        Run("send Leaderboard Initialize 1", "wait 1");
    }

    [Fact]
    public void GameOverUploadsBothRecordsThatTheMenuBoardsList()
    {
        Die("Player", 1);
        string score = Read("score");
        Menu();
        // One ore made the Car board show 2, while the Points board must show the score read at
        // the end of the run.
        Assert.Equal("Car Global: 1 Player 2", Read("leaderboard"));
        // f2 steps from the Car board to the Points board.
        Run("key f2", "wait 1");
        Assert.Equal("Points Global: 1 Player " + score, Read("leaderboard"));
    }

    [Fact]
    public void RunsOfTwoUsersRankOnOneBoardAndEachRangeGivesItsRows()
    {
        Die("Ann", 1);
        Die("Bob", 2);
        Menu("Cid", "Ann");
        // One ore gives 2 and two give 4, and rows are ranked highest first; Cid never played, so
        // he has no row.
        Assert.Equal("Car Global: 1 Bob 4 | 2 Ann 2", Read("leaderboard"));
        // Two quick changes: the first fill, still waiting, gives way to the second.
        Run("key f4", "key f4", "wait 1");
        // Friends rows keep their global rank, so Ann stays 2.
        Assert.Equal("Car Friends: 2 Ann 2", Read("leaderboard"));
        Run("key f3", "wait 1");
        // The Local range holds no row here.
        Assert.Equal("Car Local: ", Read("leaderboard"));
    }

    [Fact]
    public void LeaderboardKeysStopAtTheEnds()
    {
        // f1 and f2 step between the Car and Points boards, and f3 and f4 step through the ranges
        // Global, Local, Friends; a key past either end leaves the board as it is. Trace: three f4
        // presses from Global stop on Friends, and f3 then steps back to Local.
        Start(null);
        Run("key f1", "key f3", "wait 0.5");
        Assert.StartsWith("Car Global:", Read("leaderboard"));
        Run("key f2", "key f2", "key f4", "key f4", "key f4", "wait 0.5");
        Assert.StartsWith("Points Friends:", Read("leaderboard"));
        Run("key f3", "wait 0.5");
        Assert.StartsWith("Points Local:", Read("leaderboard"));
    }

    [Fact]
    public void AchievementsAndStatsReadBackAndResetFromTheMenu()
    {
        Start(weapon: HeadWeapon.Gun);
        // The shot kills the mole at 10,9; the second mole, placed at 10,8 afterwards, kills the
        // head.
        Run("place mole 10 9", "key space", "wait 0.1", "key space", "wait 0.3", "place mole 10 8", "wait 1");
        Assert.Equal("Dead", Read("state"));
        Assert.Equal("ACH_KILLED_BY_MOLE", Read("achievements"));
        Assert.Contains("STAT_MOLES=1", Read("stats"));
        // One reset clears both the achievement and the stat counters.
        Run("send Steam ResetAchievement");
        Assert.Equal("", Read("achievements"));
        Assert.Contains("STAT_MOLES=0", Read("stats"));
    }

    [Fact]
    public void TheLoadingScreenShowsATipWithItsPictureThenPressAnyKey()
    {
        Start(null);
        Run("load Loading", "wait 0.1");
        // Get reads the controller's tips; the tip shown must come from the entry whose
        // idMiniature matches the Option of the Miniature animator.
        var tips = (List<LoadingController.Tips>)Scenes.Loading.GetComponent<LoadingController>().Get("tips");
        int picture = GameObject.Find("Miniature").GetComponent<Animator>().GetInteger("Option");
        Assert.Contains(Read("tip"), tips.Single(t => t.idMiniature == picture).tips);
        // Until LoadingDone arrives, the loading indicator is on and the key prompt off; the
        // message swaps them.
        Assert.Equal("on off", Read("loading") + " " + Read("pressKey"));
        Run("send Loading LoadingDone");
        Assert.Equal("off on", Read("loading") + " " + Read("pressKey"));
    }

    [Fact]
    public void OnlyTheFirstLoadOfAnotherSceneEndsTheFirstLoad()
    {
        Start(null);
        // Kept to check that later scene loads never replace the menu controller.
        AnimMenuController first = AnimMenuController.Instance;
        Run("load MainMenu", "wait 0.1");
        Assert.Equal("True", Read("firstLoad"));
        // A trip through Game and back to the menu clears firstLoad.
        Run("load Game", "wait 0.1", "load MainMenu", "wait 0.1");
        Assert.Equal("False", Read("firstLoad"));
        Assert.Same(first, AnimMenuController.Instance);
    }

    [Fact]
    public void MenuReloadKeepsOneOfEachKeptObjectAndSteamRunning()
    {
        Start(null);
        // Loading the menu twice must not duplicate any object kept across loads, and the
        // leaderboard must still initialize afterwards.
        Run("load MainMenu", "wait 0.1", "load MainMenu", "wait 0.1");
        Assert.Single(Object.FindObjectsOfType<SoundManager>());
        Assert.Single(Object.FindObjectsOfType<SteamManager>());
        Assert.Single(Object.FindObjectsOfType<SteamAchievements>());
        Assert.Single(Object.FindObjectsOfType<SteamLeaderboard>());
        Assert.Single(Object.FindObjectsOfType<AnimMenuController>());
        Run("key f2", "wait 1");
        Assert.True(SteamLeaderboard.s_initialized);
    }

    [Fact]
    public void AnOreThatAppearsSparklesOnce()
    {
        Start();
        Run("place ore 10 8", "wait 0.1");
        // Only one pooled Apple is active: the ore just placed.
        Animator anim = Object.FindObjectsOfType<Apple>().Single(a => a.gameObject.activeInHierarchy).GetComponent<Animator>();
        // The clip must be Glitter with the Glitter flag already reset, so the sparkle does not
        // repeat.
        Assert.Equal("Glitter", ((AnimationClip)anim.Get("clip")).name);
        Assert.False(anim.GetBool("Glitter"));
    }

    [Fact]
    public void TheLightFollowsTheHeadKeepingItsZ()
    {
        Start();
        Transform light = GameObject.Find("Head Light").transform;
        // The light starts at z 3; after the head moves up and then right, x and y track it within
        // 0.1 while z stays 3.
        light.position = new Vector3(0, 0, 3);
        Run("key space", "wait 0.5", "key rightArrow", "wait 0.5");
        Vector3 head = HeadController.Instance.transform.position;
        Assert.Equal(head.x, light.position.x, 0.1f);
        Assert.Equal(head.y, light.position.y, 0.1f);
        Assert.Equal(3, light.position.z);
    }

    [Fact]
    public void ARandomOreIsAlwaysOnTheMap()
    {
        Start(randomOre: true);
        // Host.Map() draws the grid as characters, with 'o' for ore.
        Assert.Single(Host.Map(), c => c == 'o');
        Transform ore = Object.FindObjectOfType<AppleController>().AppleInGame;
        // Moving the ore to 10,7 puts it in the head's path: it is eaten, the train has 2 cars,
        // and a new ore, a different Transform, takes its place.
        ore.position = new Vector3(10, 7, 0);
        Run("key space", "wait 0.6");
        Assert.Equal("2", Read("cars"));
        Assert.Single(Host.Map(), c => c == 'o');
        Assert.NotSame(ore, Object.FindObjectOfType<AppleController>().AppleInGame);
    }

    [Fact]
    public void OpeningTheSteamOverlayPausesTheGame()
    {
        Start();
        // The overlay opens while the train is moving.
        Run("key space", "wait 0.2", "overlay", "wait 0.1");
        Assert.Equal("0", Read("timeScale"));
        Assert.Contains("pause on", Read("windows"));
    }
}
