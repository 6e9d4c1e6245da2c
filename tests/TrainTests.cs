/*
 * Drives the train through scripted runs and checks the rules of play: steering, growth from ore,
 * the drill and the gun, blasts and their chains, cuts into the train's own cars, the map's edge
 * and moles. Count reads the character grid from Host.Map(), and Pooled reaches into a named
 * pooler so a test can change a pooled object's fields with Set before it spawns. Loop grows a
 * train from ores placed in its path and then steers it round so the head runs back into its own
 * cars.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The train: steering, ore, drill, blasts, shots, self-crash, the map's edge, moles.
public class TrainTests : Play
{
    /// <summary>
    /// Counts one kind of cell in the drawn grid, such as 'o' for ore, 'c' for a car or '*' for a
    /// bullet in flight.
    /// </summary>
    static int Count(char c)
    {
        return Host.Map().Count(m => m == c);
    }

    static T Pooled<T>(string pool)
    {
        // Takes the object GetPooledObject hands out next, so fields set on it apply to the next
        // spawn from that pool.
        return GameObject.Find(pool).GetComponent<NewObjectPoolerScript>().GetPooledObject().GetComponent<T>();
    }

    // Ores on the way, then up, right, down and left into the train's own cars.
    void Loop(Difficulty d, HeadWeapon w, params string[] ores)
    {
        Start(d, w);
        foreach (string o in ores) Run("place ore " + o);
        // The legs are short, so the fourth turn brings the head back onto the cars grown from the
        // ores.
        Run("key space", "wait 0.5", "key rightArrow", "wait 0.2", "key downArrow", "wait 0.2", "key leftArrow", "wait 0.3");
    }

    [Fact]
    public void TheTrainWaitsForAKeyThenTurnsAtTheNextCell()
    {
        Start();
        Run("wait 1");
        // Before any key the game is held at timeScale 0, with the head at 10,5 facing up.
        Assert.Equal("0", Read("timeScale"));
        Assert.Equal("10,5 Up", Read("head"));
        // The d key turns like the right arrow; the turn takes effect at the next cell, so the
        // head ends at 12,7 facing right.
        Run("key space", "wait 0.3", "key d", "wait 0.5");
        Assert.Equal("Alive", Read("state"));
        Assert.Equal("12,7 Right", Read("head"));
    }

    [Fact]
    public void AReloadedGameKeepsOnePanelListeningForTheKey()
    {
        Start();
        Run("load Game", "wait 0.1");
        // The destroyed panel no longer listens.
        var listeners = (System.Delegate)typeof(UnityEngine.InputSystem.InputSystem).GetField("onEvent", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        Assert.Single(listeners.GetInvocationList());
        Run("key space", "wait 0.3");
        Assert.Equal("Alive", Read("state"));
    }

    [Fact]
    public void TheTurnStraightBackIsRefused()
    {
        Start();
        // Down while heading up is ignored: 0.7 s at speed 5 is about 3.5 cells, and the head is
        // on row 8, still facing up.
        Run("key space", "wait 0.3", "key downArrow", "wait 0.4");
        Assert.Equal("10,8 Up", Read("head"));
    }

    [Fact]
    public void TheDashTogglesSpeedUpAndBack()
    {
        Start();
        Run("key space", "key leftShift", "wait 0.5");
        // At speed 8 for 0.5 s the head covers 4 cells, from row 5 to row 9.
        Assert.Equal("8", Read("speed"));
        Assert.Equal("10,9 Up", Read("head"));
        Run("key leftShift");
        // A second leftShift returns to the normal speed of 5.
        Assert.Equal("5", Read("speed"));
    }

    [Theory]
    [InlineData(Difficulty.Classic, 1)]
    [InlineData(Difficulty.Normal, 2)]
    [InlineData(Difficulty.Hard, 3)]
    public void OreGrowsTheTrainByTheDifficulty(Difficulty d, int cars)
    {
        Start(d);
        // The ore at 10,6 is eaten, and score is 100 per car it adds: Hard gives 3 cars and 300
        // points.
        Run("place ore 10 6", "key space", "wait 0.8");
        Assert.Equal(0, Count('o'));
        Assert.Equal(cars, Count('c'));
        Assert.Equal(cars, Number("length"));
        Assert.Equal(cars, Number("cars"));
        Assert.Equal(100 * cars, Number("score"));
    }

    [Fact]
    public void TheDrillBreaksARockThatLeavesOre()
    {
        Start();
        // The head waits Blocked at the rock while the drill works, then moves on.
        Run("place rock 10 7", "key space", "wait 0.35");
        Assert.Equal("Blocked", Read("state"));
        Run("wait 0.3");
        Assert.Equal("Alive", Read("state"));
        // 20 points for the rock plus 200 for the ore it leaves, which adds two cars at this
        // difficulty.
        Assert.Equal(20 + 200, Number("score"));
        Assert.Equal(2, Number("length"));
        Assert.Equal(1, Count('R'));
    }

    [Theory]
    [InlineData(HeadWeapon.Gun, "rock")]
    [InlineData(HeadWeapon.Drill, "explosiveRock")]
    [InlineData(HeadWeapon.Drill, "explosive")]
    public void HittingWhatTheWeaponCannotBreakKills(HeadWeapon w, string thing)
    {
        Start(weapon: w);
        // Each obstacle is placed two cells ahead of the head at 10,5.
        Run("place " + thing + " 10 7", "key space", "wait 0.6");
        Assert.Equal("Dead", Read("state"));
    }

    [Fact]
    public void AShotExplosiveChainsThroughRocksAndKillsAMole()
    {
        Start(weapon: HeadWeapon.Gun);
        Run("place explosive 10 10", "place explosiveRock 13 10", "place rock 16 10", "place mole 12 9");
        Vector3 rest = Camera.main.transform.position;
        // The second space fires a shot up into the explosive at 10,10 before the head turns
        // right.
        Run("key space", "key space", "key rightArrow", "wait 0.35");
        // The blast shakes the camera, which is back at rest half a second later.
        Assert.NotEqual(rest, Camera.main.transform.position);
        Run("wait 0.5");
        Assert.Equal(rest, Camera.main.transform.position);
        Assert.Equal("Alive", Read("state"));
        // Replacement rocks that land in a blast add to it.
        Assert.True(Number("score") >= 100 + 20 + 20 + 250);
        Assert.Contains("STAT_EXPLOSIVES=2 STAT_MOLES=1", Read("stats"));
        string top = Host.Map().Split('\n')[0];
        // The first line of Map() is row 10: the explosive rock at 13 and the rock at 16 both
        // leave ore.
        Assert.Equal("oo", "" + top[13] + top[16]);
        Assert.Equal(3, Count('R') + Count('X') + Count('E'));
    }

    [Fact]
    public void ABlastCutsTheTailFromTheNearestCarInRange()
    {
        Start(Difficulty.Hard);
        // Hard gives 3 cars per ore, so two ores make 6 cars before the turn right to 13,10.
        Run("place ore 10 6", "place ore 10 7", "key space", "wait 0.9", "key rightArrow", "wait 0.7");
        Assert.Equal("13,10 Right", Read("head"));
        // A blast at 8,6 reaches the last two cars, near 10,7 and 10,8, and not the head.
        Run("place explosive 8 6", "wait 0.05", "send Explosive(Clone) Explode", "wait 0.5");
        Assert.Equal("Alive", Read("state"));
        // The cut takes the nearest car in range and everything behind it: 6 cars become 4.
        Assert.Equal(4, Number("length"));
        Assert.Equal(4, Number("cars"));
        // Driven into an explosive, the blast kills the head and reaches its cars: each explodes once.
        Body[] cars = HeadController.Instance.childList.Select(t => t.GetComponent<Body>()).ToArray();
        Run("place explosive 15 10", "wait 1");
        Assert.Equal("Dead", Read("state"));
        Assert.All(cars, c => Assert.False(c.GetComponent<SpriteRenderer>().enabled));
    }

    [Fact]
    public void OreAndABulletInABlastStillWork()
    {
        Start(weapon: HeadWeapon.Gun, randomOre: true);
        // randomOre places one ore, which is moved to 11,9, one cell right of the head's column.
        Transform ore = Object.FindObjectOfType<AppleController>().AppleInGame;
        ore.position = new Vector3(11, 9, 0);
        // The blast at 13,9 reaches the ore and the bullet flying up past 10,9.
        Run("place explosive 13 9", "place explosiveRock 19 9", "key space", "key space", "wait 0.22", "send Explosive(Clone) Explode", "wait 0.5");
        // The head turns onto the ore, and the same bullet, shot again, sets off the rock.
        Run("key rightArrow", "wait 0.6", "key space", "wait 0.5");
        // Two cars from the ore; the explosive and the explosive rock count as two explosives.
        Assert.Equal(2, Number("cars"));
        Assert.NotSame(ore, Object.FindObjectOfType<AppleController>().AppleInGame);
        Assert.Contains("STAT_EXPLOSIVES=2", Read("stats"));
    }

    [Fact]
    public void AShotPassesOreAndKillsAMole()
    {
        Start(weapon: HeadWeapon.Gun);
        // After the turn right on row 5, the shot travels along the row, past the ore at 13,5, to
        // the mole at 15,5.
        Run("place ore 13 5", "place mole 15 5", "key space", "key rightArrow", "key space", "wait 0.4");
        Assert.Equal(250, Number("score"));
        Assert.Contains("STAT_MOLES=1", Read("stats"));
        // The ore survives the shot, and no bullet is left on the grid.
        Assert.Equal(1, Count('o'));
        Assert.Equal(0, Count('*'));
        Run("key space", "wait 0.1");
        // A new shot shows as one '*' while it flies; a second later no Bullet remains.
        Assert.Equal(1, Count('*'));
        Run("wait 1");
        Assert.Empty(Object.FindObjectsOfType<Bullet>());
    }

    [Fact]
    public void AShotCutsTheTailButNeverTheFirstCar()
    {
        Start(weapon: HeadWeapon.Gun);
        Run("place ore 10 7", "key space");
        // Fire while both new cars still sit on the head's cell.
        for (int i = 0; i < 60 && Number("length") == 0; i++) Run("wait 0.01");
        Run("key space", "wait 0.3");
        Assert.Contains("ACH_SELF_SHOT", Read("achievements"));
        // The shot keeps the first car and removes the one behind it: 2 cars become 1, and the
        // score drops to 100, the per-car rate OreGrows checks.
        Assert.Equal(1, Number("length"));
        Assert.Equal(1, Number("cars"));
        Assert.Equal(100, Number("score"));
    }

    [Fact]
    public void TheDrillCutsTheTrainWhereTheHeadCrashes()
    {
        // Normal gives 2 cars per ore, so two ores make 4 cars; the drill crash cuts the train and
        // leaves 2.
        Loop(Difficulty.Normal, HeadWeapon.Drill, "10 6", "10 7");
        Assert.Contains("ACH_SELF_DRILL", Read("achievements"));
        Assert.Equal(2, Number("length"));
        Run("wait 0.5");
        Assert.Equal("Alive", Read("state"));
        // Half a second later the train is still alive, with 2 cars and 200 points.
        Assert.Equal(2, Number("cars"));
        Assert.Equal(200, Number("score"));
    }

    [Theory]
    [InlineData(Difficulty.Classic, HeadWeapon.Drill)]
    [InlineData(Difficulty.Normal, HeadWeapon.Gun)]
    public void ACrashIntoItselfEndsTheGameOtherwise(Difficulty d, HeadWeapon w)
    {
        // With Classic's drill or with the gun, the crash is not a cut: the head dies and no
        // achievement is earned.
        Loop(d, w, "10 6", "10 7", "11 8");
        Assert.Equal("Dead", Read("state"));
        Assert.Equal("", Read("achievements"));
    }

    [Fact]
    public void AShieldedTrainSurvivesLeavingTheMapAndComesBack()
    {
        Start(Difficulty.Hard);
        // Hard with four ores gives 12 cars, and the shield then reads active and in use.
        Run("place ore 10 6", "place ore 10 7", "place ore 10 8", "place ore 10 9", "key space", "wait 1.1");
        Assert.Equal("active in use", Read("shield"));
        // Right then down takes the head past the map's edge and back in, ending at 11,9 facing
        // down.
        Run("key rightArrow", "wait 0.2", "key downArrow", "wait 0.4");
        Assert.Equal("Alive", Read("state"));
        Assert.Equal("11,9 Down", Read("head"));
        Assert.Contains("ACH_SHIELD_MAP", Read("achievements"));
    }

    [Fact]
    public void LeavingTheMapWithoutAShieldEndsTheGame()
    {
        Start();
        // 1.2 s at speed 5 is 6 cells, from row 5 past the top row, 10.
        Run("key space", "wait 1.2");
        Assert.Equal("Dead", Read("state"));
        Assert.Contains("game over on", Read("windows"));
    }

    [Fact]
    public void AMoleKillsTheHeadItTouches()
    {
        Start();
        // The mole three cells ahead meets the head on its way up.
        Run("place mole 10 8", "key space", "wait 1");
        Assert.Equal("Dead", Read("state"));
        Assert.Contains("ACH_KILLED_BY_MOLE", Read("achievements"));
    }

    [Fact]
    public void AMoleStopsToDigWithALoopingSoundThatStops()
    {
        Start();
        // The next pooled mole stops after exactly 0.5 s and stays stopped for 1 s, so it is
        // digging within the 2 s wait.
        Pooled<Mole>("Pooler Mole").Set("timeRandomToStopMovement", new Vector2(0.5f, 0.5f)).Set("timeRandomStopped", new Vector2(1, 1));
        Run("place mole 2 2", "key space", "wait 2");
        AudioSource dig = Object.FindObjectsOfType<AudioSource>().Single(a => a.clip != null && a.clip.name == "MoleDig 1");
        Assert.True(dig.loop && dig.isPlaying);
        Run("wait 1");
        // Unity's overloaded == makes a destroyed AudioSource compare equal to null, so this
        // checks that the looping sound's object is gone once digging ends.
        Assert.True(dig == null);
    }

    [Fact]
    public void APooledMoleWaitsForItsSpawnAgain()
    {
        Start();
        // The skeleton goes after 0.5 s and movement never stops within the test, so a respawned
        // mole walks away unless it is still waiting for its spawn.
        Pooled<Mole>("Pooler Mole").Set("timeToDisappearSkeleton", 0.5f).Set("timeRandomToStopMovement", new Vector2(30, 30));
        Run("key space", "place mole 3 3", "wait 1.5", "send Mole(Clone) Dead", "wait 2", "place mole 3 3", "wait 0.9");
        // 0.9 s after the second placement the mole still sits at 3,3.
        Assert.Equal(new Vector3(3, 3, 0), Object.FindObjectOfType<Mole>().transform.position);
    }

    [Theory]
    [InlineData(0, 1)]
    [InlineData(3, 3)]
    public void AClosingHoleLetsOutAMoleUpToTheCap(int moles, int expected)
    {
        Start();
        // Moles go on row 1 at columns 2, 4 and 6.
        for (int i = 0; i < moles; i++) Run("place mole " + (2 + i * 2) + " 1");
        Run("place hole 20 0");
        // A chanceAppear of 1 makes the hole always let a mole out.
        Object.FindObjectOfType<Holy>().Set("chanceAppear", 1f);
        // As the sandworm's animation event closes it.
        Run("key space", "key rightArrow", "send Holy(Clone) Disappear", "wait 2.1");
        // With none placed, one comes out; with three already out, the cap holds the count at 3.
        Assert.Equal(expected, Number("moles"));
        // The grid's border turns the moles near the edge.
        Run("wait 10");
        Assert.All(Object.FindObjectsOfType<Mole>(), m => Assert.True(m.transform.position.x >= 0 && m.transform.position.y >= 0 && m.transform.position.x <= 20 && m.transform.position.y <= 10));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ThePoolGrowsOrRunsOut(bool grow)
    {
        Start(weapon: HeadWeapon.Gun);
        NewObjectPoolerScript pool = GameObject.Find("Pooler Bullet").GetComponent<NewObjectPoolerScript>();
        // willGrow decides whether the pool makes a new bullet when none is free.
        pool.willGrow = grow;
        Run("key space", "key rightArrow");
        // Five shots take all five pooled bullets.
        for (int i = 0; i < 5; i++) Run("key space", "wait 0.06");
        // With growth the pool still hands out a bullet; without it, GetPooledObject returns null.
        Assert.Equal(grow, pool.GetPooledObject() != null);
    }
}
