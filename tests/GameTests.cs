/*
 * Plays whole matches of the game through the inherited Start, Run and Read helpers, then checks
 * the result. Start takes a difficulty and a weapon. Run feeds script steps such as placing ore or
 * a sandworm on a grid cell, pressing a key, plugging a device, sending a message or waiting some
 * seconds. Read returns a named report as text. The tests also reach into live objects directly:
 * HeadController's car list, the HUD's Text components, the body pool and the sound objects.
 * Several matches can run in one test, and records and volumes carry over from one match to the
 * next.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests : Play
{
    // Ore on the head's way up from 10,6 and on along the top row; the head turns right at 10,10.
    void Ores(int count)
    {
        // Ores(7) traced: i = 1 to 5 place ore at 10,6 up to 10,10; i = 6 gives "place ore 11 10"
        // and i = 7 gives "place ore 12 10".
        for (int i = 1; i <= count; i++) Run(i <= 5 ? "place ore 10 " + (5 + i) : "place ore " + (5 + i) + " 10");
    }

    /// <summary>
    /// Cars are listed in childList order, with one Body per transform. A transform with no Body
    /// gives null in the array.
    /// </summary>
    static Body[] Cars => HeadController.Instance.childList.Select(t => t.GetComponent<Body>()).ToArray();

    // The HUD's texts and its pop-ups, as "400 4 +1x4 +100x4".
    static string Hud() => string.Join(" ", Object.FindObjectsOfType<Text>()
        .GroupBy(t => t.text).Select(g => g.Key + (g.Count() > 1 ? "x" + g.Count() : "")));

    // A match: ore on the way up, then off the top edge; the HUD's record signs before, the windows' after.
    string Match(Difficulty difficulty, int ores)
    {
        // An error left by the previous match fails the test here, before the next match starts.
        Assert.Empty(Engine.Errors);
        Start(difficulty);
        Ores(ores);
        Run("key space", "wait 0.9");
        // Part [0] of the records report is the HUD's part, read here at 0.9 s. Part [1], read 0.5
        // s later, is the windows' part. The string returned joins the earlier HUD sign with the
        // later windows signs.
        string hud = Read("records").Split(", ")[0];
        Run("wait 0.5");
        return hud + ", " + Read("records").Split(", ")[1];
    }

    [Fact]
    public void ASandwormShotInItsIntroDiesAndLeavesOre()
    {
        Start(weapon: HeadWeapon.Gun);
        Run("place sandworm 10 9", "key space", "wait 0.1", "key space", "wait 0.3");
        Assert.Equal("1000", Read("score"));
        Assert.Contains("STAT_WORMS=1", Read("stats"));
        Run("wait 0.5");
        Assert.Equal("2", Read("length"));
        // Its Dead clip ends with Disappear.
        Run("wait 0.5");
        Assert.False(Scenes.Sandworm.activeSelf);
    }

    [Fact]
    public void ASandwormPastItsIntroCannotBeShot()
    {
        Start(weapon: HeadWeapon.Gun);
        // With introLoopTime at 0.1, the worm's intro is over before the shot fired after 0.7 s.
        // This is the opposite case of the previous test, where the shot lands during the intro.
        Scenes.Sandworm.GetComponent<Sandworm>().Set("introLoopTime", 0.1f);
        Run("place sandworm 20 5", "key space", "key rightArrow", "wait 0.7", "key space", "wait 0.8");
        Assert.Equal("Alive", Read("state"));
        Assert.Equal("0", Read("score"));
        Assert.Contains("STAT_WORMS=0", Read("stats"));
    }

    [Fact]
    public void ASandwormsHoleKillsTheHeadThenCloses()
    {
        Start();
        Run("place sandworm 17 10", "key space", "wait 0.9", "key rightArrow", "wait 1.5");
        Assert.Equal("Dead", Read("state"));
        Assert.Equal("ACH_KILLED_BY_HOLE", Read("achievements"));
        Run("wait 5");
        Assert.DoesNotContain('O', Host.Map());
    }

    [Fact]
    public void TheShieldAbsorbsHitsWhileItBlinksThenTheNextKills()
    {
        Start();
        Ores(5);
        Run("key space", "wait 0.9", "key rightArrow", "wait 0.3");
        Assert.Equal("active", Read("shield"));
        Assert.All(Cars, c => Assert.True(c.shieldModel.activeSelf && !c.anim.GetBool("BlinkingTime")));
        // Off the right edge at 20,10 and on, a hit each cell; the cars of an ore taken then blink too.
        Run("wait 2", "place ore 23 10", "wait 0.6");
        Assert.Equal("Alive", Read("state"));
        Assert.Equal("active in use", Read("shield"));
        Assert.Equal(12, Cars.Length);
        Assert.All(Cars, c => Assert.True(c.anim.GetBool("BlinkingTime")));
        Run("wait 0.9");
        Assert.Equal("Alive", Read("state"));
        Run("wait 0.7");
        Assert.Equal("Dead", Read("state"));
        Assert.Equal("down", Read("shield"));
        Assert.All(Cars, c => Assert.False(c.anim.GetBool("BlinkingTime")));
    }

    [Fact]
    public void TheHudShowsGainsAndLossesWithPopups()
    {
        Start();
        Ores(2);
        Run("key space", "wait 0.6");
        Assert.Equal("400 4 +1x4 +100x4", Hud());
        // A sandworm under the second car cuts the tail there.
        Run("place sandworm 10 6", "wait 0.1");
        Assert.Equal("100 1 +1x4 +100x4 -1x3 -100x3", Hud());
    }

    [Fact]
    public void RecordsAreKeptPerDifficultyAndSignedOnlyWhenBeaten()
    {
        // The first record has no sign on the HUD; equalling it is no record.
        Assert.Equal("ScoreWindow off/off, GameOverWindow on/on", Match(Difficulty.Normal, 1));
        Assert.Equal("ScoreWindow off/off, GameOverWindow off/off", Match(Difficulty.Normal, 1));
        // The Normal record is still the first match's 200, because equalling it did not replace
        // it.
        Assert.Equal("200", Read("highscore"));
        Assert.Equal("ScoreWindow on/on, GameOverWindow on/on", Match(Difficulty.Normal, 2));
        // Hard keeps its own record: its first match gets the first-record signs even though
        // Normal already holds a record.
        Assert.Equal("ScoreWindow off/off, GameOverWindow on/on", Match(Difficulty.Hard, 1));
        // The highscore now reads Hard's 300, not Normal's, so the report follows the difficulty
        // just played.
        Assert.Equal("300", Read("highscore"));
    }

    [Fact]
    public void GameOverShowsTheWindowAndTheBoardsWithBothRecords()
    {
        Start();
        Ores(1);
        Run("key space", "wait 2");
        Assert.Equal("Dead", Read("state"));
        Assert.Equal("HUD off, wait off, pause off, game over on, win off", Read("windows"));
        Assert.All(Cars, c => Assert.False(c.GetComponent<Collider2D>().enabled));
        Assert.Equal("visible None", Read("cursor"));
        Assert.Contains(" stopped ", Read("music"));
        Assert.Contains(": 1 Player ", Read("leaderboard"));
        // Both records went up: the car board, then the points board.
        Run("key f1", "wait 0.5");
        Assert.Equal("Car Global: 1 Player 2", Read("leaderboard"));
        Run("key f2", "wait 0.5");
        Assert.Equal("Points Global: 1 Player 200", Read("leaderboard"));
        Assert.Equal("32", Read("ppu"));
    }

    [Theory]
    [InlineData(Difficulty.Normal, "ACH_UNLOCK_HARD_MODE ACH_50_CARS_MATCH ACH_200_CARS_MATCH")]
    [InlineData(Difficulty.Hard, "ACH_50_CARS_MATCH ACH_200_CARS_MATCH")]
    public void ATrainOnEveryCellWins(Difficulty difficulty, string achievements)
    {
        Start(difficulty);
        HeadController head = HeadController.Instance;
        NewObjectPoolerScript pool = GameObject.Find("Pooler Body").GetComponent<NewObjectPoolerScript>();
        // Hard grows by three: 228 cars, then an ore on the head's cell passes the 231 cells.
        bool hard = difficulty == Difficulty.Hard;
        // As the game grows it: a spawned car on every cell but the head's.
        for (int x = 0; x <= 20; x++)
        {
            for (int y = 0; y <= 10; y++)
            {
                // x runs 0..20 and y runs 0..10, which gives 21 by 11 = 231 cells. Normal skips
                // only the head's 10,5, for 230 cars. Hard also skips 10,6 and 20,10, for 228
                // cars.
                if (x == 10 && y == 5 || hard && (x == 10 && y == 6 || x == 20 && y == 10)) continue;
                GameObject car = pool.GetPooledObject();
                car.transform.position = new Vector3(x, y, 0);
                car.SetActive(true);
                // Each car is positioned and activated before it joins childList, and Spawn runs
                // last, so the car is already in the train when it spawns.
                head.childList.Add(car.transform);
                car.GetComponent<Body>().Spawn();
            }
        }
        // Only Hard needs the ore: its three-car growth fills the gap left by the two extra
        // skipped cells.
        if (hard) Run("place ore 10 5");
        Run("key space", "wait 0.3");
        Assert.Equal("Dead", Read("state"));
        Assert.Equal("HUD off, wait off, pause off, game over off, win on", Read("windows"));
        Assert.EndsWith("WinWindow on/on", Read("records"));
        // The cars' achievements came on the way.
        Assert.Equal(achievements, Read("achievements"));
    }

    [Fact]
    public void EscapeAndADevicePauseAndResume()
    {
        Start();
        Run("key space", "wait 0.3", "key escape", "wait 0.5");
        Assert.Equal("0", Read("timeScale"));
        Assert.Equal("10,6 Up", Read("head"));
        Assert.Equal("HUD on, wait off, pause on, game over off, win off", Read("windows"));
        Assert.Equal("visible None", Read("cursor"));
        Run("key escape", "wait 0.1");
        Assert.Equal("1", Read("timeScale"));
        Assert.Contains("pause off", Read("windows"));
        Assert.Equal("hidden Locked", Read("cursor"));
        // After Escape has resumed the game, a device being plugged pauses it again, just as
        // Escape does.
        Run("plug", "wait 0.1");
        Assert.Equal("0", Read("timeScale"));
        Assert.Contains("pause on", Read("windows"));
    }

    [Fact]
    public void EscapeOnlyPausesWhilePlaying()
    {
        Start();
        // At the wait panel Escape is the key that starts the game.
        Run("key escape", "wait 0.1");
        Assert.Equal("1", Read("timeScale"));
        Assert.Equal("Alive", Read("state"));
        // After 1.5 s more the head has died, and an Escape pressed then leaves the time scale at
        // 1 and the pause window off.
        Run("wait 1.5", "key escape", "wait 0.1");
        Assert.Equal("Dead", Read("state"));
        Assert.Equal("1", Read("timeScale"));
        Assert.Contains("pause off", Read("windows"));
    }

    [Fact]
    public void TheCameraZoomsOutToItsLastStageAsTheTrainGrows()
    {
        Start(Difficulty.Hard);
        Ores(7);
        Run("key space", "wait 0.9", "key rightArrow", "wait 1.9", "key downArrow", "wait 1.5");
        Assert.Equal("Alive", Read("state"));
        Assert.Equal("32", Read("ppu"));
        Assert.Equal("volume 0.6 maxDist 40 room -200", Read("sound3d"));
        Assert.Equal("CM Cam PPU Center", ((AnimationClip)GameObject.Find("CM vcam").GetComponent<Animator>().Get("clip")).name);
        Assert.True(GameObject.Find("Panel HUD").GetComponent<Animator>().GetBool("Simplificado"));
    }

    [Fact]
    public void MusicLoopsEffectsPlayAndTheSlidersAreKept()
    {
        Start(null);
        Run("send SoundsUI PlayButtonAccept", "send SoundManager SetMusicVolume 0.1", "send SoundManager SetSFXVolume 1");
        Assert.Equal("Accept 1", SoundManager.Instance.GetComponentInChildren<AudioSource>().clip.name);
        // Both readings match 20·log10 of the slider values: 0.1 gives -20 and 1 gives 0.
        Assert.Equal("BGM -20 SFX 0", Read("mixer"));
        Assert.Empty(Engine.Errors);
        // A new Start still reads 0.1 as the music volume, so the slider value outlives the first
        // session.
        Start();
        Assert.Equal(0.1f, SoundManager.Instance.GetMusicVolume());
        Assert.Matches("Track [123] playing", Read("music"));
        Assert.True(GameHandler.Instance.bgMusic.loop);
        Ores(1);
        Run("key space", "wait 0.2");
        AudioSource pickUp = Object.FindObjectsOfType<AudioSource>().Single(s => s.clip.name == "PickUp 1");
        // The pick-up sound plays at 10,6, the cell where Ores(1) placed its single ore.
        Assert.Equal(new Vector3(10, 6, 0), pickUp.transform.position);
        Assert.True(pickUp.isPlaying);
        // A track started while the last one fades keeps playing.
        AudioSource next = new GameObject("Next").AddComponent<AudioSource>();
        next.clip = GameHandler.Instance.bgMusic.clip;
        SoundManager.Instance.StopBackgroundMusic(0.5f);
        SoundManager.Instance.PlayBackgroundMusic(next);
        Run("wait 0.6");
        // The wait of 0.6 s runs past the 0.5 s fade of the old track, so the new track must still
        // be playing and at full volume.
        Assert.True(next.isPlaying && next.volume == 1);
    }
}
