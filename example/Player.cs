// The Player: does for this game what the Unity player does. It builds the "Managers" prefab and
// the scenes in code (Unity keeps them as asset files), with blank clips, starts the engine
// stand-in, reads one command a line and prints what a player would see after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using _Project.Scripts;
using _Project.Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;

public static class Player
{
    /// <summary>
    /// Created once for the whole run, so a volume set in level 1 still holds in later scenes. The
    /// stub mixer accepts only these three names, and each starts at 0.
    /// </summary>
    public static readonly AudioMixer Mixer = new AudioMixer("masterVolume", "soundVolume", "musicVolume");

    // What the builders made last: the objects of the active level.
    public static Beatle Beetle;
    public static GameObject Lantern, Lamp, Window;
    public static DangerZone Zone;
    /// <summary>
    /// Menu, Sliders, Sample, Plain, WithPlaceholder and Text are set only when level 1 is built
    /// and are never cleared, so after level 2 loads they still hold level 1's objects.
    /// </summary>
    public static PauseMenu Menu;
    public static AudioMixerController Sliders;
    public static DropdownSample Sample;
    public static TMP_Dropdown Plain, WithPlaceholder;
    public static TextMeshProUGUI Text;

    /// <summary>
    /// Prints the state once after booting, then prints one line of state per command until
    /// standard input ends or the game quits.
    /// </summary>
    public static void Main()
    {
        Boot();
        Console.WriteLine(Describe());
        string line;
        while (Engine.Running && (line = Console.ReadLine()) != null)
            Console.WriteLine(Do(line));
    }

    /// <summary>
    /// Scenes are registered in this order, which gives the build indices Boot 0, Level1 1 and
    /// Level2 2. Registration must finish before Engine.Start, because Start loads index 0 at once.
    /// </summary>
    public static void Boot()
    {
        // Built dormant: the Managers prefab and its SoundSource get no Awake or other messages,
        // and only copies made with Instantiate come alive.
        Engine.AddResource("Managers", BuildManagers);
        Engine.AddScene("Boot", () => { });
        Engine.AddScene("Level1", () => BuildLevel(1));
        Engine.AddScene("Level2", () => BuildLevel(2));
        // Only the assembly that holds GlobalBootstrapper is scanned for
        // RuntimeInitializeOnLoadMethod methods.
        Engine.Start(typeof(GlobalBootstrapper).Assembly);
    }

    public static void Wait(float seconds)
    {
        // Runs round(seconds × 60) frames of 1/60 s each: 0.5 gives 30 frames and 1/60 gives 1.
        // Zero or a negative value runs none, and the loop stops early once the game quits.
        for (int i = 0; i < Math.Round(seconds * 60) && Engine.Running; i++) Engine.Frame();
    }

    public static GameObject BuildManagers()
    {
        var managers = new GameObject("Managers");
        managers.AddComponent<PlayerController>();
        var fade = managers.AddComponent<Animator>();
        // Once played, FadeIn reports a length of 0.5 s and FadeOut 0.25 s through
        // GetCurrentAnimatorStateInfo; any other state reports 0.
        Engine.Set(fade, "states", new Dictionary<string, float> { ["FadeIn"] = 0.5f, ["FadeOut"] = 0.25f });
        // The SceneLoader gets this same Animator as its fade, so lengths it reads come from the
        // states set above.
        Engine.Set(managers.AddComponent<SceneLoader>(), "animator", fade);
        var library = managers.AddComponent<AudioLibrary>();
        // One FlashLight sound asset with two half-second clips, and one Music asset with a single
        // 60-second clip.
        Engine.Set(library, "soundsList", new List<Audio> { Asset(AudioType.FlashLight, Clip("click-a", 0.5f), Clip("click-b", 0.5f)) });
        Engine.Set(library, "musicsList", new List<Audio> { Asset(AudioType.Music, Clip("theme", 60f)) });
        var music = managers.AddComponent<AudioSource>();
        // Looping keeps the stub source's isPlaying true past the clip's 60 s, so Describe keeps
        // naming the theme.
        music.loop = true;
        music.playOnAwake = false;
        // SoundSource is a separate root and not a child of Managers, so a cloned Managers still
        // points soundSourcePrefab at this one dormant source rather than at a copy.
        var soundSource = new GameObject("SoundSource").AddComponent<AudioSource>();
        soundSource.playOnAwake = false;
        var audio = managers.AddComponent<AudioManager>();
        Engine.Set(audio, "soundSourcePrefab", soundSource);
        Engine.Set(audio, "musicSource", music);
        Engine.Set(audio, "startMusic", AudioType.Music);
        managers.AddComponent<LightManager>();
        return managers;
    }

    /// <summary>
    /// The sample count is seconds × 44100 at 44100 Hz, so the clip's length comes back as the
    /// seconds asked for: 0.5 gives 22050 samples and 0.5 s. The int cast truncates any fraction of
    /// a sample.
    /// </summary>
    public static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    public static Audio Asset(AudioType type, params AudioClip[] clips)
    {
        var asset = ScriptableObject.CreateInstance<Audio>();
        // Type and Clips are read-only properties here, so their backing fields are written by
        // reflection. A null clips array leaves Clips null.
        Engine.Set(asset, "<Type>k__BackingField", type);
        Engine.Set(asset, "<Clips>k__BackingField", clips?.ToList());
        return asset;
    }

    /// <summary>
    /// Screen (960, 540) is world (0, 0); 108 pixels make one unit. The lantern waits at the
    /// centre, the lamp up left, the closed window up right and the danger zone down right.
    /// </summary>
    public static void BuildLevel(int level)
    {
        // With this camera, the stub's mapping sends screen (1608, 864) to world (6, 3), where the
        // window stands: (1608 − 960) × 5 / 540 = 6 and (864 − 540) × 5 / 540 = 3.
        Place("Main Camera", 0, 0, -10).AddComponent<Camera>();

        var beetle = Place("Beetle", -2, -1);
        beetle.AddComponent<SpriteRenderer>();
        beetle.AddComponent<Animator>();
        Circle(beetle, 0.25f, false);
        Beetle = beetle.AddComponent<Beatle>();

        Lantern = Place("Lantern", 0, 0);
        Lantern.AddComponent<MouseFollower>();
        Lantern.AddComponent<Light2D>();
        // Glow is a child of the lantern. It starts disabled and is handed to FlashLight as its
        // childLight.
        var glow = Place("Glow", 0, 0, 0, Lantern).AddComponent<Light2D>();
        glow.enabled = false;
        Engine.Set(Lantern.AddComponent<FlashLight>(), "childLight", glow);
        Lantern.AddComponent<LightTarget>().priority = 10;
        Circle(Lantern, 0.5f, false);

        Lamp = Place("Lamp", -5, 3);
        Lamp.AddComponent<LightTarget>().priority = 5;
        Lamp.AddComponent<LightToggle>();
        Place("LampLight", 0, 0, 0, Lamp).AddComponent<Light2D>();
        Place("Sparks", 0, 0, 0, Lamp).AddComponent<ParticleSystem>().Play();
        Circle(Lamp, 0.5f, false);

        Window = Place("Window", 6, 3);
        var exit = Window.AddComponent<LightTarget>();
        exit.priority = 100;
        exit.isWindow = true;
        exit.isActive = false;
        // Build index of the scene this window leads to: level 1 gives 2 (Level2) and level 2
        // gives 1 (Level1), so the two levels lead to each other.
        exit.loadSceneIndex = 3 - level;
        Window.AddComponent<LightToggle>();
        // Only the window and the danger zone are triggers, and the engine reports only pairs in
        // which one collider is a trigger. For example, the beetle (radius 0.25) touches the zone
        // (radius 1.5) once it is within 1.75 units of (6, −3).
        Circle(Window, 0.5f, true);

        var zone = Place("DangerZone", 6, -3);
        Circle(zone, 1.5f, true);
        Zone = zone.AddComponent<DangerZone>();

        // Level 2 stops here, with no pause menu, volume sliders or dropdown UI.
        if (level != 1) return;
        Menu = Place("PauseMenu", 0, 0).AddComponent<PauseMenu>();
        Sliders = Place("Volume", 0, 0).AddComponent<AudioMixerController>();
        Engine.Set(Sliders, "audioMixer", Mixer);
        Plain = Place("Dropdown", 0, 0).AddComponent<TMP_Dropdown>();
        WithPlaceholder = Place("DropdownWithPlaceholder", 0, 0).AddComponent<TMP_Dropdown>();
        WithPlaceholder.value = -1;
        Text = Place("Text", 0, 0).AddComponent<TextMeshProUGUI>();
        Sample = Place("DropdownSample", 0, 0).AddComponent<DropdownSample>();
        Engine.Set(Sample, "text", Text);
        Engine.Set(Sample, "dropdownWithoutPlaceholder", Plain);
        Engine.Set(Sample, "dropdownWithPlaceholder", WithPlaceholder);
    }

    static GameObject Place(string name, float x, float y, float z = 0, GameObject parent = null)
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, y, z);
        // A null parent leaves the object at the scene root.
        go.transform.SetParent(parent?.transform);
        return go;
    }

    static void Circle(GameObject go, float radius, bool trigger)
    {
        var circle = go.AddComponent<CircleCollider2D>();
        circle.radius = radius;
        circle.isTrigger = trigger;
    }

    /// <summary>Runs one command as the player would, then a frame (or the frames waited), and says what shows.</summary>
    public static string Do(string line)
    {
        // Runs of spaces collapse, so "move  10 20" still works. An empty line gives no words, so
        // FirstOrDefault returns null and the help text is shown.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Parsed with the invariant culture, so "0.5" reads the same in any locale. A missing word
        // or a bad number throws, and nothing here catches it.
        float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        switch (words.FirstOrDefault())
        {
            // Switch cases are tried in order, so when Menu tests false this one catches every UI
            // command before the cases below can use the missing objects. When Menu exists, the
            // guard fails and matching goes on.
            case "quit" or "restart-level" or "restart-game" or "volume" or "select" or "show" when !Menu:
                return "this scene has no menu or UI";
            case "move": Engine.MovePointer(new Vector2(Number(1), Number(2))); break;
            case "click": Engine.Press(Mouse.current.leftButton); break;
            case "right": Engine.Press(Mouse.current.rightButton); break;
            case "esc": Engine.Press(Keyboard.current.escapeKey); break;
            // Returns after its own frames, without the extra frame the other commands get.
            case "wait": Wait(Number(1)); return Describe();
            case "quit": Menu.Quit(); break;
            case "restart-level": Menu.LevelRestart(); break;
            case "restart-game": Menu.GameRestart(); break;
            // A channel name other than master, sound or music matches no case and falls through
            // to the help text.
            case "volume" when words[1] == "master": Sliders.SetMasterVolume(Number(2)); break;
            case "volume" when words[1] == "sound": Sliders.SetSoundVolume(Number(2)); break;
            case "volume" when words[1] == "music": Sliders.SetMusicVolume(Number(2)); break;
            case "select":
                // The int cast truncates: "select 1.9 0" sets 1 and 0.
                Plain.value = (int)Number(1);
                WithPlaceholder.value = (int)Number(2);
                break;
            case "show": Sample.OnButtonClick(); break;
            default: return "commands: move X Y, click, right, esc, wait S, quit, restart-level, restart-game, volume master|sound|music V, select A B, show";
        }
        // One frame lets the command take effect, because a press or a pointer move is only seen
        // during the next frame.
        Wait(1 / 60f);
        return Describe();
    }

    public static string Describe()
    {
        var scene = SceneManager.GetActiveScene().name;
        // Once the game has quit, only the scene name and that notice are given.
        if (!Engine.Running) return scene + " | the game has quit";
        // With no beetle, as in the Boot scene, only the scene name is given.
        if (!Beetle) return scene;
        var controller = Singleton<PlayerController>.Instance;
        var audio = Singleton<AudioManager>.Instance;
        // The source and target live in private fields, so they are read by reflection.
        var music = Engine.Get<AudioSource>(audio, "musicSource");
        var target = Engine.Get<LightTarget>(Beetle, "currentTarget");
        var lights = LightManager.Instance.lights.Select(l => $"{l.name}:{(l.isActive ? "on" : "off")}");
        // GetFloat returning false shows as "?". Values are printed with one decimal.
        var volumes = new[] { "masterVolume", "soundVolume", "musicVolume" }.Select(p => Mixer.GetFloat(p, out var db) ? db.ToString("0.0", CultureInfo.InvariantCulture) : "?");
        var text = Text ? Text.text.Replace("\n", " / ") : "";
        // The Vector2 casts drop z, and the stub's ToString prints two decimals, e.g. "(6.00,
        // 3.00)".
        return $"{scene} | {(controller.IsGamePaused ? "paused" : "playing")} | lantern {(controller.IsLanternActive ? "active" : "idle")} {(Vector2)Lantern.transform.position}" +
               $" | beetle {(Vector2)Beetle.transform.position} -> {(target ? target.name : "none")} | lights {string.Join(" ", lights)}" +
               $" | sounds {audio.GetActiveSoundCount()} | music {(music.isPlaying ? music.clip.name : "-")} {music.volume.ToString("0.00", CultureInfo.InvariantCulture)}" +
               $" | mixer dB {string.Join("/", volumes)} | text \"{text}\"";
    }
}
