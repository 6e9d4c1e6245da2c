// The start: does the host's part (the engine's frames, the keyboard, the scenes) and reads typed
// commands, one a line. No game rule lives here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Its only instance state is the output writer; Wait, Show, Map and the command helpers are static
/// and work on whatever scene is loaded at the time.
/// </summary>
public class Host
{
    /// <summary>
    /// One step of simulated time, a sixtieth of a second; key taps last one step and Wait advances
    /// time only in whole steps of it.
    /// </summary>
    const float Frame = 1f / 60f;
    /// <summary>
    /// Queried by Show while Steam is running; an achievement is printed only when the query
    /// succeeds and reports it unlocked.
    /// </summary>
    static readonly string[] Achievements = { "ACH_SELF_DRILL", "ACH_SELF_SHOT", "ACH_SHIELD_MAP", "ACH_KILLED_BY_MOLE", "ACH_KILLED_BY_WORM", "ACH_KILLED_BY_HOLE", "ACH_UNLOCK_CLASSIC_MODE", "ACH_UNLOCK_NORMAL_MODE", "ACH_UNLOCK_HARD_MODE", "ACH_50_CARS_MATCH", "ACH_200_CARS_MATCH", "ACH_500_CARS_MATCH" };
    /// <summary>
    /// Read by Show in this order; each prints as name=value, or as name=? when the read fails.
    /// </summary>
    static readonly string[] Stats = { "STAT_EXPLOSIVES", "STAT_MOLES", "STAT_WORMS" };

    /// <summary>
    /// Receives every reply of Run: readings, the map, unknown-command notes and the cannot
    /// messages.
    /// </summary>
    readonly TextWriter output;

    public Host(Options options, TextWriter output)
    {
        this.output = output;
        // Order matters: the engine is reset first, the options are stored before any scene is
        // built (Scenes.Game reads them at build time), the builders are registered before
        // LoadScene looks one up, and the seed is fixed before MainMenu loads so the same seed
        // replays the same random draws.
        Engine.Reset();
        Scenes.Options = options;
        Scenes.Register();
        UnityEngine.Random.InitState(options.Seed);
        Screen.SetResolution(options.Width, options.Height, false);
        SceneManager.LoadScene("MainMenu");
    }

    public static void Main(string[] args)
    {
        Options options = new Options();
        // Arguments come in name/value pairs; a trailing name without a value fails the i + 1
        // bound and is skipped, so "--seed 5 --width" sets only the seed.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                // Enum names match case-insensitively, so "--weapon gun" gives HeadWeapon.Gun.
                case "--difficulty": options.Difficulty = Enum.Parse<Difficulty>(args[i + 1], true); break;
                case "--weapon": options.Weapon = Enum.Parse<HeadWeapon>(args[i + 1], true); break;
                case "--seed": options.Seed = int.Parse(args[i + 1]); break;
                case "--width": options.Width = int.Parse(args[i + 1]); break;
                case "--height": options.Height = int.Parse(args[i + 1]); break;
                // An unknown name ends Main before any Host or scene is made.
                default: Console.Error.WriteLine("unknown option " + args[i]); return;
            }
        }
        Host host = new Host(options, Console.Out);
        string line;
        // Reading stops at the end of input, when ReadLine returns null, or at the first quit, for
        // which Run returns false.
        while ((line = Console.ReadLine()) != null && host.Run(line))
        {
        }
    }

    // Runs one command; false once the user quits.
    public bool Run(string line)
    {
        // Empty entries are dropped, so repeated spaces don't shift the words: "place  ore 3 4"
        // gives place, ore, 3, 4.
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # count as comments and keep the loop going.
        if (w.Length == 0 || w[0].StartsWith("#")) return true;
        try
        {
            switch (w[0])
            {
                case "quit": return false;
                case "load": SceneManager.LoadScene(w[1]); break;
                // A tap holds the key for one frame step so the game can see it down before it is
                // released.
                case "key": Key(w[1], true); Wait(Frame); Key(w[1], false); break;
                case "hold": Key(w[1], true); break;
                case "release": Key(w[1], false); break;
                // Invariant culture, so "0.5" reads as half a second on any locale.
                case "wait": Wait(float.Parse(w[1], CultureInfo.InvariantCulture)); break;
                case "send": Send(w); break;
                case "place": Place(w[1], int.Parse(w[2]), int.Parse(w[3])); break;
                case "plug": InputHost.Plug(); break;
                case "unplug": InputHost.Unplug(); break;
                case "overlay": SteamFriends.ActivateGameOverlay("Friends"); break;
                case "show": foreach (var r in Show()) output.WriteLine(r.Key + ": " + r.Value); break;
                case "map": output.Write(Map()); break;
                default: output.WriteLine("unknown command: " + w[0]); break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException || e is NullReferenceException)
        {
            output.WriteLine("cannot " + line.Trim() + ": " + e.Message);
        }
        return true;
    }

    static void Key(string name, bool down)
    {
        // A false return from InputHost becomes an ArgumentException, which Run reports as a
        // cannot message.
        if (!(down ? InputHost.Press(name) : InputHost.Release(name))) throw new ArgumentException("no key " + name);
    }

    public static void Wait(float seconds)
    {
        // The small margin absorbs float drift in t: "wait 0.5" steps 30 frames, with no 31st when
        // the summed sixtieths fall just short of 0.5. A time that isn't a whole number of frames
        // rounds up, so 0.01 steps once and 0 not at all.
        for (float t = 0; t < seconds - 0.0001f; t += Frame)
        {
            Engine.Step(Frame);
        }
    }

    // As a button, a slider or an animation event would call it.
    static void Send(string[] w)
    {
        GameObject go = GameObject.Find(w[1]);
        // GameObject.Find sees only active objects, so an inactive target is reported as missing.
        if (go == null) throw new ArgumentException("no object " + w[1]);
        object arg = null;
        // A fourth word that parses as a number is sent as a double, anything else as the string;
        // with three words the method gets null. For example, "send Slider SetValue 0.5" passes
        // the double 0.5.
        if (w.Length > 3) arg = double.TryParse(w[3], NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : w[3];
        go.SendMessage(w[2], arg);
    }

    // Drops a world object on a cell, from the scene's pools where it pools them.
    static void Place(string thing, int x, int y)
    {
        GameObject go;
        switch (thing)
        {
            // Each kind comes from the pool object of that name in the current scene; "hole" draws
            // from the pool named Pooler Holy.
            case "ore": go = Pooled("Pooler Ore"); break;
            case "rock": go = Pooled("Pooler Rock"); break;
            case "explosiveRock": go = Pooled("Pooler Explosive Rock"); break;
            case "explosive": go = Pooled("Pooler Explosive"); break;
            case "mole": go = Pooled("Pooler Mole"); break;
            case "hole": go = Pooled("Pooler Holy"); break;
            // The sandworm is the one scene object, not pooled; switching it off first makes the
            // SetActive(true) below enable it afresh, so its enable callbacks run again even if it
            // was already active.
            case "sandworm": go = Scenes.Sandworm; go.SetActive(false); break;
            default: throw new ArgumentException("nothing called " + thing);
        }
        Rock rock = go.GetComponent<Rock>();
        // A rock taken from its pool is handed the scene's ore pool, looked up by name.
        if (rock != null) rock.poolerOrePrefab = GameObject.Find("Pooler Ore").GetComponent<NewObjectPoolerScript>();
        // The cell is the world position, so "place rock 3 4" puts the rock at (3, 4, 0).
        go.transform.position = new Vector3(x, y, 0);
        go.SetActive(true);
    }

    static GameObject Pooled(string pool)
    {
        // When no object has that name, Find returns null and the chain throws
        // NullReferenceException, which Run reports.
        return GameObject.Find(pool).GetComponent<NewObjectPoolerScript>().GetPooledObject();
    }

    static string On(GameObject go)
    {
        // "on" needs the object to exist and be active together with all its parents; a missing
        // object reads "off".
        return go != null && go.activeInHierarchy ? "on" : "off";
    }

    static bool Active(Component c)
    {
        return c != null && c.gameObject.activeInHierarchy;
    }

    // The readings, name: value.
    public static Dictionary<string, string> Show()
    {
        // A key is added only when its source exists, so a reading absent from the output means
        // its object or service isn't there.
        var r = new Dictionary<string, string>();
        string scene = SceneManager.GetActiveScene().name;
        r["scene"] = scene;
        r["timeScale"] = Time.timeScale.ToString(CultureInfo.InvariantCulture);
        r["cursor"] = (Cursor.visible ? "visible " : "hidden ") + Cursor.lockState;
        if (SoundManager.Instance != null)
        {
            // The mixer is a private field of SoundManager, read by name through the Scenes.Get
            // extension.
            AudioMixer mixer = (AudioMixer)SoundManager.Instance.Get("mixer");
            mixer.GetFloat("BGM", out float bgm);
            mixer.GetFloat("SFX", out float sfx);
            // At most two decimals with trailing zeros dropped: -3.5 prints "-3.5" and 0 prints
            // "0".
            r["mixer"] = string.Format(CultureInfo.InvariantCulture, "BGM {0:0.##} SFX {1:0.##}", bgm, sfx);
        }
        if (SteamManager.Initialized)
        {
            r["achievements"] = string.Join(" ", Achievements.Where(a => SteamUserStats.GetAchievement(a, out bool got) && got));
            r["stats"] = string.Join(" ", Stats.Select(s => SteamUserStats.GetStat(s, out int v) ? s + "=" + v : s + "=?"));
        }
        if (AnimMenuController.Instance != null) r["firstLoad"] = AnimMenuController.Instance.IsFirstLoad.ToString();
        if (Active(Scenes.Board))
        {
            // Rows are the child transforms whose names start with Row; each gives its rank, name
            // and points labels, and rows are joined by " | " after the type and range.
            r["leaderboard"] = Scenes.Board.rkType + " " + Scenes.Board.rkRange + ": " + string.Join(" | ", Scenes.Board.GetComponentsInChildren<Transform>()
                .Where(t => t.name.StartsWith("Row")).Select(t => Helper.FindInChildren(t.gameObject, "RankText").GetComponent<Text>().text + " "
                + Helper.FindInChildren(t.gameObject, "NameText").GetComponent<Text>().text + " " + Helper.FindInChildren(t.gameObject, "PointsText").GetComponent<Text>().text));
        }
        if (scene == "Loading" && Scenes.Loading != null)
        {
            r["tip"] = Scenes.Loading.GetComponentInChildren<Text>().text;
            r["loading"] = On(GameObject.Find("Loading Sign"));
            r["pressKey"] = On(GameObject.Find("Press Any Key"));
        }
        HeadController head = HeadController.Instance;
        // The game readings below need the Game scene and a head; in any other case the dictionary
        // is returned as it stands.
        if (scene != "Game" || head == null) return r;
        r["state"] = head.state.ToString();
        // Position rounded to whole cells, then the last direction.
        r["head"] = Mathf.RoundToInt(head.transform.position.x) + "," + Mathf.RoundToInt(head.transform.position.y) + " " + head.LastDirection;
        r["speed"] = head.speed.ToString(CultureInfo.InvariantCulture);
        // Train length is the number of cars in the head's childList.
        r["length"] = head.childList.Count.ToString();
        r["score"] = Score.GetScore().ToString();
        r["cars"] = Score.GetScoreCar().ToString();
        r["highscore"] = Score.GetHighscore().ToString();
        r["highscoreCar"] = Score.GetHighscoreCar().ToString();
        r["shield"] = (head.shield.ShieldActive ? "active" : "down") + (head.shield.InUseShieldCoroutine ? " in use" : "");
        r["windows"] = "HUD " + On(Scenes.Hud) + ", wait " + On(Scenes.Wait) + ", pause " + On(Scenes.Pause) + ", game over " + On(Scenes.GameOver) + ", win " + On(Scenes.Win);
        // For each of the three windows, the two record markers are found even when inactive,
        // giving readings such as "ScoreWindow off/on".
        r["records"] = string.Join(", ", new[] { Scenes.Hud, Scenes.GameOver, Scenes.Win }.Select(w => w.name + " " + On(Find(w, "New Record")) + "/" + On(Find(w, "New Record Car"))));
        r["ppu"] = Camera.main.GetComponent<PixelPerfectCamera>().assetsPPU.ToString();
        AudioSource music = GameHandler.Instance.bgMusic;
        r["music"] = (music.clip != null ? music.clip.name : "none") + (music.isPlaying ? " playing" : " stopped") + string.Format(CultureInfo.InvariantCulture, " volume {0:0.##}", music.volume);
        r["sound3d"] = string.Format(CultureInfo.InvariantCulture, "volume {0} maxDist {1} room {2}", SoundManager.Instance.audioSourceVolume, SoundManager.Instance.audioSourceMaxDist, Camera.main.GetComponent<AudioReverbZone>().room);
        r["moles"] = ObjectsManager.Instance.qttMoleInScene.ToString();
        return r;
    }

    static GameObject Find(GameObject root, string name)
    {
        // Searches inactive children too, unlike GameObject.Find, and returns the first match or
        // null.
        return root.GetComponentsInChildren<Transform>(true).Where(t => t.name == name).Select(t => t.gameObject).FirstOrDefault();
    }

    // The grid as text, top row first: H head, c car, o ore, R rock, X explosive rock,
    // E explosive, m mole, W sandworm, O hole, * bullet.
    public static string Map()
    {
        Vector2 grid = GameHandler.Instance.Grid;
        // Cells run from 0 to the grid size inclusive, so a 20 by 10 grid gives 21 by 11 cells.
        char[,] cells = new char[(int)grid.x + 1, (int)grid.y + 1];
        // Marks every object of type T that passes the filter and lies on the grid; a later call
        // overwrites an earlier one on the same cell, so the order below sets precedence and the
        // head, marked last, always shows.
        void Mark<T>(char c, Func<T, bool> shown) where T : Component
        {
            foreach (T t in UnityEngine.Object.FindObjectsOfType<T>())
            {
                int x = Mathf.RoundToInt(t.transform.position.x), y = Mathf.RoundToInt(t.transform.position.y);
                // Objects that round to a cell outside 0 to the grid size, such as the border ring
                // at -1, are skipped.
                if (shown(t) && x >= 0 && y >= 0 && x <= grid.x && y <= grid.y) cells[x, y] = c;
            }
        }
        // An object counts as present only while its collider is enabled.
        bool Live(Component c) => c.GetComponent<Collider2D>().enabled;
        Mark<Holy>('O', h => true);
        Mark<Apple>('o', Live);
        // The rock's kind is a private field read by name, so normal and explosive rocks get
        // different letters.
        Mark<Rock>('R', r => Live(r) && (TypeRock)r.Get("typeRock") == TypeRock.Normal);
        Mark<Rock>('X', r => Live(r) && (TypeRock)r.Get("typeRock") == TypeRock.Explosive);
        Mark<Explosive>('E', Live);
        Mark<Mole>('m', Live);
        Mark<Sandworm>('W', w => true);
        // Only bodies in the head's current childList are shown as cars.
        Mark<Body>('c', b => HeadController.Instance.childList.Contains(b.transform));
        Mark<Bullet>('*', b => true);
        Mark<HeadController>('H', h => true);
        var text = new System.Text.StringBuilder();
        // Rows run from the top y down, so the text reads with y increasing upward.
        for (int y = (int)grid.y; y >= 0; y--)
        {
            // A cell nothing marked still holds the default char and prints as a dot.
            for (int x = 0; x <= grid.x; x++) text.Append(cells[x, y] == '\0' ? '.' : cells[x, y]);
            text.AppendLine();
        }
        return text.ToString();
    }
}
