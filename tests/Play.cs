using System;
using System.IO;
using Steamworks;
using UnityEngine;
using Xunit;

// The engine's state is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the example's host afresh, with its own PlayerPrefs and Steam files.
public abstract class Play : IDisposable
{
    protected readonly StringWriter Output = new StringWriter();
    protected Host Host;
    readonly string dir = Directory.CreateTempSubdirectory("train").FullName;

    protected Play()
    {
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Path.Combine(dir, "playerprefs.prefs"));
        Environment.SetEnvironmentVariable("STEAM_DATA", Path.Combine(dir, "steam.steam.json"));
        User("Player");
    }

    protected static void User(string name, string friends = "")
    {
        Environment.SetEnvironmentVariable("STEAM_USER", name);
        Environment.SetEnvironmentVariable("STEAM_FRIENDS", friends);
        SteamAPI.HostReset();
    }

    // Starts at the MainMenu; with a difficulty, loads the Game scene with no rocks and no random ore.
    protected void Start(Difficulty? difficulty = Difficulty.Normal, HeadWeapon weapon = HeadWeapon.Drill, int rocks = 0, bool randomOre = false)
    {
        Host = new Host(new Options { Difficulty = difficulty ?? Difficulty.Normal, Weapon = weapon, Rocks = rocks, RandomOre = randomOre }, Output);
        if (difficulty != null) Run("load Game", "wait 0.1");
    }

    protected void Run(params string[] lines)
    {
        foreach (string line in lines) Host.Run(line);
    }

    protected static string Read(string name)
    {
        return Host.Show()[name];
    }

    protected static int Number(string name)
    {
        return int.Parse(Read(name));
    }

    public void Dispose()
    {
        Assert.Empty(Engine.Errors);
        Engine.Reset();
        Directory.Delete(dir, true);
    }
}
