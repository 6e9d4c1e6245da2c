// The scenes of the game, built in code as the scene files would hold them: the real classes,
// their serialized fields set by name, placeholder art and silent clips.
using System;
using System.Collections.Generic;
using System.Reflection;
using Cinemachine;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.UI;

/// <summary>
/// Main fills these from command-line pairs; Host applies the seed and the screen size, and Game
/// reads difficulty, weapon, rock count and random ore when it builds.
/// </summary>
public class Options
{
    public Difficulty Difficulty = Difficulty.Normal;
    public HeadWeapon Weapon = HeadWeapon.Drill;
    /// <summary>
    /// Zero unless --seed is given.
    /// </summary>
    public int Seed;
    public int Width = 1280;
    public int Height = 720;
    // Scene settings a test may change, as one would edit the scene: rocks at start and the random ore.
    public int Rocks = 12;
    /// <summary>
    /// When false, Game builds no AppleController.
    /// </summary>
    public bool RandomOre = true;
}

/// <summary>
/// Register maps scene names to builder methods; each builder creates that scene's objects and
/// stores the ones the host reads in the static fields, so those fields point to the objects of the
/// last scene built.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Replaced by Host's constructor; Game reads it each time it builds, so a change takes effect
    /// at the next Game load.
    /// </summary>
    public static Options Options = new Options();
    // User layers: ore, bullets and holes lie out of the blasts' reach (their masks hold Default
    // alone); the grid's border is seen by the moles' probes alone.
    const int Items = 6, Border = 7;

    // The objects the host reads or places, as the last built scene holds them.
    public static GameObject Hud, Wait, Pause, GameOver, Win, Sandworm, Loading;
    /// <summary>
    /// Set by both MainMenu and Game; the Game panel is also handed to GameHandler.
    /// </summary>
    public static LeaderboardManager Board;

    public static void Register()
    {
        // The keys are the names given to LoadScene, both by Host's constructor and by its load
        // command.
        Engine.Scenes["MainMenu"] = MainMenu;
        Engine.Scenes["Loading"] = BuildLoading;
        Engine.Scenes["Game"] = Game;
    }

    static FieldInfo Field(object target, string field)
    {
        // Walks up the base types, because GetField with DeclaredOnly looks at one type at a time
        // and a base class's private fields are never returned through a derived type; the most
        // derived declaring type wins.
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (f != null) return f;
        }
        // An unknown name fails at once, naming the type and the field.
        throw new MissingFieldException(target.GetType().Name, field);
    }

    // Sets a serialized field by name, as the scene file does.
    public static T Set<T>(this T target, string field, object value)
    {
        // SetValue throws ArgumentException when the value's type doesn't fit the field; returning
        // target lets the builders chain Set calls.
        Field(target, field).SetValue(target, value);
        return target;
    }

    // Reads a field by name.
    public static object Get(this object target, string field)
    {
        // Value-type fields come back boxed, so callers cast, as Host does for typeRock.
        return Field(target, field).GetValue(target);
    }

    static GameObject Make(string name, float x = 0, float y = 0, Transform parent = null, string tag = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        // worldPositionStays false keeps x and y local to the parent, so a probe made at (0, 1)
        // sits one cell above its mole.
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        if (tag != null) go.tag = tag;
        // Activity is set last, after parent, position and tag.
        go.SetActive(active);
        return go;
    }

    static GameObject Ui(string name, Transform parent = null, bool active = true)
    {
        // Created with a RectTransform from the start, as UI objects need.
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    static Text Label(string name, Transform parent)
    {
        return Ui(name, parent).AddComponent<Text>();
    }

    static GameObject Sprite(GameObject go, float radius)
    {
        go.AddComponent<SpriteRenderer>();
        // A radius of zero or less leaves the object without a collider.
        if (radius > 0) go.AddComponent<CircleCollider2D>().radius = radius;
        return go;
    }

    public static AudioClip[] Clips(string name, int count = 1, float seconds = 0.5f)
    {
        AudioClip[] clips = new AudioClip[count];
        for (int i = 0; i < count; i++)
        {
            // Mono at 44100 Hz, so 0.5 seconds is 22050 samples; names are numbered from 1, e.g.
            // "Track 1" to "Track 3", each 120 seconds long.
            clips[i] = AudioClip.Create(name + " " + (i + 1), (int)(seconds * 44100), 1, 44100, false);
        }
        return clips;
    }

    static AnimationClip Clip(string name, float length, params (float time, string function)[] events)
    {
        AnimationClip clip = new AnimationClip { name = name, length = length };
        // Each event calls the named function at its time; the mole's Spawn clip, for one, calls
        // SpawnedDone at 1 second.
        foreach (var e in events) clip.AddEvent(new AnimationEvent { time = e.time, functionName = e.function });
        return clip;
    }

    static Animator Animate(GameObject go, params AnimationClip[] clips)
    {
        Animator anim = go.AddComponent<Animator>();
        anim.runtimeAnimatorController = new RuntimeAnimatorController(clips);
        // The controller holds the given clips; callers take it from the returned Animator, as
        // Game does to add the ore's Glitter behaviour.
        return anim;
    }

    static NewObjectPoolerScript Pool(string name, GameObject prefab, int amount)
    {
        // Tagged Pooler; the template is passed through Engine.Prefab and the pool is sized by
        // amount.
        NewObjectPoolerScript pool = Make(name, tag: "Pooler").AddComponent<NewObjectPoolerScript>();
        pool.pooledObject = Engine.Prefab(prefab);
        pool.pooledAmount = amount;
        return pool;
    }

    static GameObject Particle(string name, Transform parent)
    {
        // Starts inactive, as a child of the given parent.
        return Make(name, parent: parent, active: false);
    }

    // Pops up a text and goes, as the prefabs of the HUD pop-ups do.
    static GameObject Popup(string name)
    {
        // The pop-up's single label is named Text.
        GameObject go = Ui(name);
        Label("Text", go.transform);
        return Engine.Prefab(go);
    }

    static GameObject Camera(float x, float y)
    {
        GameObject cam = Make("Main Camera", x, y, tag: "MainCamera");
        // Make leaves z at 0, so the position is set again at z -10, in front of the plane on
        // which every other object lies.
        cam.transform.position = new Vector3(x, y, -10);
        cam.AddComponent<Camera>().orthographic = true;
        return cam;
    }

    static LeaderboardManager LeaderboardPanel(bool inMainMenu)
    {
        // The row template: its three labels carry the names Host.Show reads from each row.
        GameObject row = Ui("Row");
        Label("RankText", row.transform);
        Label("NameText", row.transform);
        Label("PointsText", row.transform);
        // The panel starts active only in the main menu; in the game it is built inactive.
        GameObject panel = Ui("Leaderboard", active: inMainMenu);
        GameObject content = Ui("Content", panel.transform);
        return panel.AddComponent<LeaderboardManager>()
            .Set("GOPlayerUI", Engine.Prefab(row))
            .Set("GOContentPlayersLeaderboard", content)
            .Set("inMainMenu", inMainMenu);
    }

    static void MainMenu()
    {
        // The three Steam components share one object.
        GameObject steam = Make("Steam");
        steam.AddComponent<SteamManager>();
        steam.AddComponent<SteamAchievements>();
        steam.AddComponent<SteamLeaderboard>();

        GameObject sfx3d = Make("Audio SFX 3D");
        // The 3D source reaches to distance 20; the 2D one has spatialBlend 0, fully
        // two-dimensional.
        sfx3d.AddComponent<AudioSource>().maxDistance = 20;
        GameObject sfx2d = Make("Audio SFX 2D");
        sfx2d.AddComponent<AudioSource>().spatialBlend = 0;
        // The mixer set here is the one Host.Show reads back for BGM and SFX.
        Make("SoundManager").AddComponent<SoundManager>()
            .Set("Settings", new SoundSettings())
            .Set("audioSourcePrefabSFX3d", Engine.Prefab(sfx3d))
            .Set("audioSourcePrefabSFX2d", Engine.Prefab(sfx2d))
            .Set("mixer", new AudioMixer());

        Make("AnimMenuController").AddComponent<AnimMenuController>();
        Camera(0, 0);
        Board = LeaderboardPanel(true);
        Make("SoundsUI").AddComponent<SoundsUI>()
            .Set("clipsStartGame", Clips("Start"))
            .Set("clipsButtonAccept", Clips("Accept"))
            .Set("clipsButtonBack", Clips("Back"))
            .Set("clipsButtonSelect", Clips("Select"));
    }

    static void BuildLoading()
    {
        Camera(0, 0);
        // Kept for Show, which reads the tip text from its children.
        Loading = Make("Loading");
        GameObject miniature = Make("Miniature", parent: Loading.transform);
        Animate(miniature, Clip("Miniature", 1));
        Loading.AddComponent<LoadingController>()
            .Set("tips", new List<LoadingController.Tips>
            {
                new LoadingController.Tips { idMiniature = 0, tips = new List<string> { "Drill through rocks for ore.", "Ore makes the train longer." } },
                new LoadingController.Tips { idMiniature = 1, tips = new List<string> { "Shoot explosives from afar.", "Moles leave their holes." } },
            })
            .Set("imageMiniatureAnim", miniature.GetComponent<Animator>())
            .Set("textTip", Label("Tip", Loading.transform))
            .Set("goLoading", Ui("Loading Sign", Loading.transform))
            .Set("goPressKey", Ui("Press Any Key", Loading.transform));
    }

    static void Game()
    {
        Options o = Options;
        // Cells run from 0 to 20 across and 0 to 10 up.
        Vector2 grid = new Vector2(20, 10);

        // GameHandler first: its Awake clears the static events the others subscribe to.
        GameObject handler = Make("GameHandler");
        AudioSource music = handler.AddComponent<AudioSource>();
        GameHandler gameHandler = handler.AddComponent<GameHandler>()
            .Set("grid", grid)
            .Set("difficulty", o.Difficulty)
            .Set("bgMusic", music)
            .Set("bgMusicClips", Clips("Track", 3, 120))
            .Set("gridGO", Make("Grid"));
        // A ring of Border colliders one cell outside the grid, x from -1 to 21 and y from -1 to
        // 11: 23 by 13 positions less the 21 by 11 inner cells leaves 68.
        for (int x = -1; x <= grid.x + 1; x++)
        {
            for (int y = -1; y <= grid.y + 1; y++)
            {
                if (x >= 0 && y >= 0 && x <= grid.x && y <= grid.y) continue;
                GameObject edge = Make("Border", x, y, gameHandler.gridGO.transform);
                // Of the masks built here, only the moles' probe mask includes this layer.
                edge.layer = Border;
                edge.AddComponent<CircleCollider2D>().radius = 0.4f;
            }
        }
        // Bullets fly on past the border, as the project's layer collision matrix has it.
        Physics2D.IgnoreLayerCollision(Items, Border);

        // Ore, bodies and bullets.
        GameObject ore = Sprite(Make("Ore", tag: "Apple"), 0.4f);
        ore.layer = Items;
        RuntimeAnimatorController oreController = Animate(ore, Clip("Idle", 1), Clip("Glitter", 0.5f)).runtimeAnimatorController;
        // CancelGlitterAnimation is attached to the Glitter state.
        oreController.AddBehaviour("Glitter", ScriptableObject.CreateInstance<CancelGlitterAnimation>());
        // The controller's Glitter starts true, so each ore that appears sparkles once.
        oreController.SetDefault("Glitter", true);
        ore.AddComponent<Apple>().Set("clipPickUp", Clips("PickUp"));
        // This pool of 5 serves ObjectsManager and the sandworm here, and every rock placed by
        // Host.
        NewObjectPoolerScript orePool = Pool("Pooler Ore", ore, 5);

        // The head and the cars carry Rigidbody2Ds, as a trigger needs one on a side: ore, rocks,
        // holes and the sandworm don't trigger one another.
        GameObject body = Sprite(Make("Body", tag: "BodyPart"), 0.4f);
        body.AddComponent<Rigidbody2D>();
        Animate(body, Clip("Car", 1), Clip("Destroy", 0.5f), Clip("BlinkingTime", 0.3f));
        body.AddComponent<Body>()
            .Set("trailCar", Particle("Trail", body.transform))
            .Set("particle_explosion", Particle("Explosion", body.transform))
            .Set("particle_despawnExplosion", Particle("Despawn", body.transform))
            .Set("clipExplosion", Clips("Explosion"))
            .Set("clipDespawn", Clips("Despawn"))
            .Set("shieldModel", Particle("Shield Model", body.transform));
        // The train's cars are drawn from this pool of 20.
        NewObjectPoolerScript bodyPool = Pool("Pooler Body", body, 20);

        GameObject bullet = Sprite(Make("Bullet", tag: "Bullet"), 0.2f);
        // Bullets share the Items layer with ore and holes, the layer set to ignore Border.
        bullet.layer = Items;
        bullet.AddComponent<Rigidbody2D>();
        bullet.AddComponent<Bullet>();
        NewObjectPoolerScript bulletPool = Pool("Pooler Bullet", bullet, 5);

        // The head: the train starts in the middle of the grid, heading up.
        GameObject head = Sprite(Make("Head", 10, 5, tag: "HeadPart"), 0.4f);
        head.AddComponent<Rigidbody2D>();
        // childList starts empty; Host counts it as the train length and Map tests membership in
        // it.
        head.AddComponent<HeadController>()
            .Set("poolerBodyPrefab", bodyPool)
            .Set("childList", new List<Transform>())
            .Set("particle_explosion_Drill", Engine.Prefab(Make("Explosion Drill")))
            .Set("particle_explosion_Gun", Engine.Prefab(Make("Explosion Gun")))
            .Set("particle_trail", Make("Trail", parent: head.transform))
            .Set("particle_offTheMap", Particle("Off The Map", head.transform))
            .Set("clipDestroySelf", Clips("DestroySelf"))
            .Set("clipDestroySelf2", Clips("DestroySelf2"))
            .Set("clipDead", Clips("Dead"))
            .Set("clipSpawnBody", Clips("SpawnBody"));
        head.AddComponent<HeadWeapons>()
            .Set("weapon", o.Weapon)
            .Set("poolerBullet", bulletPool);
        head.AddComponent<Shield>();
        // Head Light copies the head's x and y.
        Make("Head Light", 0, 0).AddComponent<FollowTransformXY>().Set("transformToFollow", head.transform);

        // Rocks and explosives, kept on the map by ObjectsManager.
        GameObject rock = RockPrefab("Rock", TypeRock.Normal);
        GameObject explosiveRock = RockPrefab("Explosive Rock", TypeRock.Explosive);
        GameObject explosive = Sprite(Make("Explosive", tag: "Explosive"), 0.4f);
        explosive.AddComponent<Explosive>()
            .Set("clipDestroy", Clips("Explosion"))
            .Set("particle_explosion", Particle("Explosion", explosive.transform));
        Make("ObjectsManager").AddComponent<ObjectsManager>()
            .Set("poolerRock", Pool("Pooler Rock", rock, 8))
            .Set("poolerExplosiveRock", Pool("Pooler Explosive Rock", explosiveRock, 4))
            .Set("poolerExplosive", Pool("Pooler Explosive", explosive, 4))
            .Set("poolerOre", orePool)
            .Set("maskFreeCell", (LayerMask)(1 | 1 << Items))
            .Set("qttRocks", o.Rocks);
        if (o.RandomOre)
        {
            // applePrefab takes the ore's transform, not its pool.
            Make("AppleController").AddComponent<AppleController>().Set("applePrefab", ore.transform);
        }

        // Moles, holes and the sandworm; Holy and Sandworm find their pools by name.
        GameObject mole = Make("Mole", tag: "Enemy");
        // The collider sits on the mole's root and the sprite on a child.
        mole.AddComponent<CircleCollider2D>().radius = 0.4f;
        Make("Sprite", parent: mole.transform).AddComponent<SpriteRenderer>();
        mole.AddComponent<AudioSource>();
        Animate(mole, Clip("Spawn", 1, (1, "SpawnedDone")), Clip("Walking", 0.5f, (0, "PlayClipWalk")), Clip("Despawn Skeleton", 1));
        mole.AddComponent<Mole>()
            .Set("maskCheckNearbyObjects", (LayerMask)(1 | 1 << Items | 1 << Border))
            .Set("clipDestroy", Clips("MoleDead"))
            .Set("clipWalking", Clips("MoleWalk"))
            .Set("clipDigging", Clips("MoleDig"))
            .Set("pointNorthCheck", Make("North", 0, 1, mole.transform).transform)
            .Set("pointNorth2Check", Make("North 2", 0, 1.5f, mole.transform).transform)
            .Set("pointEastCheck", Make("East", 1, 0, mole.transform).transform)
            .Set("pointSouthCheck", Make("South", 0, -1, mole.transform).transform)
            .Set("pointWesthCheck", Make("West", -1, 0, mole.transform).transform);
        // The pool holds three moles.
        Pool("Pooler Mole", mole, 3);

        GameObject hole = Sprite(Make("Holy", tag: "Holy"), 0.4f);
        hole.layer = Items;
        Animate(hole, Clip("Hole Exit", 1));
        hole.AddComponent<Holy>();
        Pool("Pooler Holy", hole, 3);

        // The one sandworm, built inactive at (15, 8) and kept for Host.Place.
        Sandworm = Sprite(Make("Sandworm", 15, 8, tag: "Enemy", active: false), 0.4f);
        // Atk calls EnableCollider at 0.5 s, InstantiateHoleExit at 1.5 s and Disappear at 2 s;
        // Dead also ends with Disappear.
        Animate(Sandworm, Clip("Idle", 1), Clip("Atk", 2, (0.5f, "EnableCollider"), (1.5f, "InstantiateHoleExit"), (2, "Disappear")), Clip("Dead", 1, (1, "Disappear")));
        // global:: reaches the Sandworm class, since inside Scenes the bare name means the static
        // field.
        Sandworm.AddComponent<global::Sandworm>()
            .Set("poolerOrePrefab", orePool)
            .Set("clipSpawn", Clips("WormSpawn"))
            .Set("clipDespawn", Clips("WormDespawn"))
            .Set("clipDestroy", Clips("WormDead"));

        // The camera zooms out in five stages as the train grows.
        GameObject cam = Camera(grid.x / 2, grid.y / 2);
        cam.AddComponent<PixelPerfectCamera>();
        cam.AddComponent<AudioReverbZone>();
        cam.AddComponent<ShakeCamera>();
        GameObject vcam = Make("CM vcam");
        CinemachineConfiner confiner = vcam.AddComponent<CinemachineConfiner>();
        Animator cmAnimator = Animate(vcam, Clip("CM Cam Geral", 1), Clip("CM Cam PPU Center", 1));
        cam.AddComponent<CameraSizeControll>()
            .Set("camConfinerCollider", vcam.AddComponent<PolygonCollider2D>())
            .Set("CMConfiner", confiner)
            .Set("CMAnimator", cmAnimator)
            .Set("audioReverbZone", cam.GetComponent<AudioReverbZone>())
            .Set("camPPUs", Stages((0, 80, -1000, 1f, 20f), (5, 64, -800, 0.9f, 25f), (10, 48, -600, 0.8f, 30f), (20, 40, -400, 0.7f, 35f), (40, 32, -200, 0.6f, 40f)));

        // The HUD and the windows.
        Hud = Ui("ScoreWindow");
        GameObject panelHUD = Ui("Panel HUD", Hud.transform);
        Animate(panelHUD, Clip("HUD", 1));
        // The record markers carry the names Show looks up.
        Hud.AddComponent<ScoreWindow>()
            .Set("scoreText", Label("Score", panelHUD.transform))
            .Set("scoreCarText", Label("Cars", panelHUD.transform))
            .Set("textAddScore", Popup("Add Score"))
            .Set("textSubScore", Popup("Sub Score"))
            .Set("textAddScoreCar", Popup("Add Car"))
            .Set("textSubScoreCar", Popup("Sub Car"))
            .Set("goHighscore", Ui("New Record", Hud.transform))
            .Set("goHighscoreCar", Ui("New Record Car", Hud.transform))
            .Set("panelHUD", panelHUD);
        Wait = Ui("WaitPlayPanel");
        Wait.AddComponent<WaitPlayPanel>();
        Pause = Ui("PauseWindow");
        Pause.AddComponent<PauseWindow>();
        GameOver = Window<GameOverWindow>("GameOverWindow");
        Win = Window<WinWindow>("WinWindow");
        // The game's panel, built inactive, replaces the menu's in Board.
        Board = LeaderboardPanel(false);
        // leaderboardManager is a public field, set directly rather than by name.
        gameHandler.leaderboardManager = Board;

        Make("CursorControl").AddComponent<CursorControl>();
        Make("ControlPause").AddComponent<ControlPauseSteamandController>();
    }

    static GameObject RockPrefab(string name, TypeRock type)
    {
        // Both kinds are tagged Rock: blasts chain by that tag, and Rock.Explode acts by type.
        GameObject rock = Sprite(Make(name, tag: "Rock"), 0.4f);
        // Every rock gets its own spark and explosion children and its clips.
        rock.AddComponent<Rock>()
            .Set("typeRock", type)
            .Set("spark", Particle("Spark", rock.transform))
            .Set("particle_explosion", Particle("Explosion", rock.transform))
            .Set("clipPiercing", Clips("Piercing"))
            .Set("clipDestroy", Clips("RockDestroy"));
        return rock;
    }

    static GameObject Window<T>(string name) where T : MonoBehaviour
    {
        GameObject window = Ui(name);
        // Both windows get the same two record markers, which Show looks up by name.
        window.AddComponent<T>()
            .Set("goHighscore", Ui("New Record", window.transform))
            .Set("goHighscoreCar", Ui("New Record Car", window.transform));
        return window;
    }

    // CameraSizeControll's stages are a private serializable struct, filled as the scene file does.
    static Array Stages(params (int length, int ppu, int room, float volume, float maxDist)[] stages)
    {
        // PPU is private, so the nested type is found only with NonPublic.
        Type ppu = typeof(CameraSizeControll).GetNestedType("PPU", BindingFlags.NonPublic);
        // A typed PPU array, not an object[], so it can be stored in a field of that array type.
        Array array = Array.CreateInstance(ppu, stages.Length);
        for (int i = 0; i < stages.Length; i++)
        {
            // The struct is boxed; SetValue changes the box itself, which is then stored, so no
            // field value is lost to a copy.
            object stage = Activator.CreateInstance(ppu);
            // GetField without flags finds public instance fields only, so a PPU field that isn't
            // public gives null here and the call throws.
            ppu.GetField("lenghtTrain").SetValue(stage, stages[i].length);
            ppu.GetField("ppu").SetValue(stage, stages[i].ppu);
            ppu.GetField("audioReverbZoneRoomValue").SetValue(stage, stages[i].room);
            ppu.GetField("audioSourceVolume").SetValue(stage, stages[i].volume);
            ppu.GetField("audioSourceMaxDist").SetValue(stage, stages[i].maxDist);
            array.SetValue(stage, i);
        }
        return array;
    }
}
