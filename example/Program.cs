// The host's part: builds the game's scenes in code, as the engine would load them, and plays them from typed commands.
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    const string Usage = "usage: hold KEY SECONDS | press KEY | type TEXT | hit NAME | enter NAME | wait SECONDS | link URL | gizmos";
    /// <summary>
    /// Holds one builder per build index, and SceneManager's scene count is this array's length.
    /// Each entry rebuilds its scene from nothing, because Engine removes every object that is not
    /// kept before calling it.
    /// </summary>
    public static readonly Action[] Scenes = { () => Build(0), () => Build(1), () => Build(2), () => Build(3) };
    /// <summary>
    /// Names of the panel objects that Status reports. Build creates them inactive, and
    /// GameObject.Find skips inactive objects, so a name is listed only once something activates
    /// it.
    /// </summary>
    static readonly string[] Panels = { "SpeedrunMode", "Default", "Speedrun", "Unlocked" };

    public static void Main()
    {
        Engine.Play(Scenes);
        // Runs one command per input line until input ends or play has stopped, then saves the
        // preferences through Application.Quit.
        for (string line; Application.isPlaying && (line = Console.ReadLine()) != null;)
            Console.WriteLine(Command(line));
        Application.Quit();
    }

    public static string Command(string line)
    {
        // Splits off only the first word, so the argument keeps its inner spaces: "hold A 0.5"
        // gives the verb "hold" and the argument "A 0.5".
        var words = line.Trim().Split(' ', 2);
        var argument = words.ElementAtOrDefault(1)?.Trim() ?? "";
        // A press is a hold of 0.0167 seconds, which Engine.Run rounds to one frame (0.0167 × 60 =
        // 1.002).
        if (words[0] == "press")
            return Command($"hold {argument} 0.0167");
        var rocket = GameObject.Find("Rocket");
        // Both lookups return null for a missing or inactive name, which the hit and enter guards
        // test; a command whose guard fails falls through to the usage text.
        var target = GameObject.Find(argument);
        switch (words[0])
        {
            // The key name matches case-insensitively, and None counts as no match. The key is
            // held for round(seconds × 60) frames, so GetKeyDown is true only in the first of
            // them.
            case "hold" when argument.Split(' ') is [var name, var time] && Key(name, out var key) && Seconds(time, out var seconds):
                Input.held.Add(key);
                Engine.Run(seconds);
                Input.held.Remove(key);
                break;
            case "type" when argument != "":
                // Frame clears inputString after one frame, so typed text is seen by exactly one
                // Update.
                Input.inputString = argument;
                Engine.Frame();
                break;
            case "hit" when target != null:
                // Calls every OnCollisionEnter on the rocket at once, between frames, with a
                // Collision naming the target.
                rocket.SendMessage("OnCollisionEnter", new Collision { gameObject = target });
                break;
            case "enter" when target?.GetComponent<Collider>() != null:
                // The guard needs a Collider because OnTriggerEnter receives that collider, not
                // the object.
                rocket.SendMessage("OnTriggerEnter", target.GetComponent<Collider>());
                break;
            case "wait" when Seconds(argument, out var seconds):
                Engine.Run(seconds);
                break;
            case "link" when argument != "":
                LinkOpener.OpenLink(argument);
                break;
            case "gizmos":
                // Asks every object, active or not, to draw, then empties the line list so the
                // next gizmos command shows only its own lines.
                foreach (var drawer in Engine.objects)
                    drawer.SendMessage("OnDrawGizmos");
                var drawn = string.Concat(Gizmos.lines.Select(l => $"line {l.from} {l.to}{Environment.NewLine}"));
                Gizmos.lines.Clear();
                return drawn + Status();
            default:
                return Usage;
        }
        return Status();
    }

    static string Status()
    {
        var rocket = GameObject.Find("Rocket").transform;
        var flame = GameObject.Find("Flame").GetComponent<ParticleSystem>();
        var animator = GameObject.FindObjectOfType<Animator>();
        var texts = new[] { "Timer", "Times" }.Select(GameObject.Find).Where(o => o != null);
        var light = GameObject.FindObjectOfType<Light>().color;
        var platform = GameObject.Find("Platform");
        // Tests match pieces of this line, so the order and separators of its parts matter. The
        // flame reads on only while it is playing with emission enabled, and meshes read shown
        // only when every renderer in the rocket's active children is enabled.
        return $"scene {SceneManager.GetActiveScene().buildIndex} | rocket {rocket.position} turned {rocket.eulerAngles}"
            + $" flame {(flame.isPlaying && flame.emission.enabled ? "on" : "off")}"
            + $" meshes {(rocket.GetComponentsInChildren<MeshRenderer>().All(m => m.enabled) ? "shown" : "hidden")}"
            + $" | sounds {string.Join(",", AudioManager.Instance.sounds.Where(s => s.source.isPlaying).Select(s => s.name))}"
            + $" | animator [{string.Join(",", animator.triggers)}] {animator.state}"
            + string.Concat(texts.Select(o => $" | {o.name} \"{o.GetComponent<TMP_Text>().text}\""))
            + $" | panels {string.Join(",", Panels.Where(name => GameObject.Find(name) != null))}"
            + $" | light {new Vector3(light.r, light.g, light.b)}"
            + (platform == null ? "" : $" | platform {platform.transform.position}");
    }

    static void Build(int index)
    {
        // Runs inside Engine.Load while building is set, so no Awake runs until the whole scene
        // exists and the fields below have been filled in by reflection.
        Make("AudioManager").AddComponent<AudioManager>().sounds = new[] { Sound("Engine", 0.6f, 1, true), Sound("Explosion", 1, 0.8f), Sound("Finish", 0.8f, 1.2f) };
        var levelManager = Make("LevelManager").AddComponent<LevelManager>();
        var transition = Make("Transition", levelManager.gameObject, active: false);
        Engine.Set(levelManager, "transitionCanvas", transition.AddComponent<Canvas>());
        Engine.Set(levelManager, "animator", transition.AddComponent<Animator>());
        var speedrunManager = Make("SpeedrunManager").AddComponent<SpeedrunManager>();
        Engine.Set(speedrunManager, "text", Make("Timer", speedrunManager.gameObject).AddComponent<TMP_Text>());
        var light = Make("Light");
        light.AddComponent<Light>().color = new Color(1, 0, 0);
        light.AddComponent<LightScript>();

        var rocket = Make("Rocket");
        rocket.AddComponent<Rigidbody>();
        var script = rocket.AddComponent<Rocket>();
        Engine.Set(script, "particle", Make("Flame", rocket).AddComponent<ParticleSystem>());
        Engine.Set(script, "deathParticles", Make("Debris", rocket).AddComponent<ParticleSystem>());
        Make("Body", rocket).AddComponent<MeshRenderer>();
        Make("Fins", rocket).AddComponent<MeshRenderer>();
        Make("LaunchPad", tag: "safe").AddComponent<Collider>();
        Make("LandingPad", tag: "Finish").AddComponent<Collider>();

        // Scene 0 is the menu, scenes 1 and 2 hold an obstacle and a platform, and scene 3 is the
        // finish screen; scenes 0 and 3 also have an Exit trigger.
        if (index == 0)
            Engine.Set(Make("MainMenuController").AddComponent<MainMenuController>(), "speedrunMode", Make("SpeedrunMode", active: false));
        if (index is 0 or 3)
            Make("Exit", tag: "quit").AddComponent<Collider>();
        if (index is 1 or 2)
        {
            Make("Obstacle").AddComponent<Collider>();
            var platform = Make("Platform").AddComponent<ControllablePlatform>();
            // Rises from 0 at time 0 to 1 at time 2 and then pings back, a 4 second period:
            // Evaluate(3) wraps 3 back to 1 and gives 0.5.
            Engine.Set(platform, "curve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(2, 1)) { postWrapMode = WrapMode.PingPong });
            platform.point2 = new Vector3(0, 4, 0);
            if (index == 2)
            {
                // In scene 2 the platform's second point is taken from the Target object at (4, 4,
                // 0).
                platform.secondPositionFrom = ControllablePlatform.SecondPositionFrom.Object;
                platform.obj = Make("Target");
                platform.obj.transform.position = new Vector3(4, 4, 0);
            }
        }
        if (index == 3)
        {
            var finish = Make("FinishScreenManager").AddComponent<FinishScreenManager>();
            Engine.Set(finish, "defaultMode", Make("Default", active: false));
            Engine.Set(finish, "speedrunMode", Make("Speedrun", active: false));
            Engine.Set(finish, "unlockedSpeedrunMode", Make("Unlocked", active: false));
            Engine.Set(finish, "timesText", Make("Times").AddComponent<TMP_Text>());
        }
    }

    static GameObject Make(string name, GameObject parent = null, string tag = "Untagged", bool active = true)
    {
        var made = new GameObject(name) { tag = tag };
        // A null parent leaves the object at the root; SetActive runs Engine.Wake, which does
        // nothing while a scene is being built.
        made.transform.parent = parent?.transform;
        made.SetActive(active);
        return made;
    }

    static AudioManager.Sound Sound(string name, float volume, float pitch, bool loop = false) =>
        new() { name = name, clip = new AudioClip { name = name, length = 1 }, volume = volume, pitch = pitch, loop = loop };

    static bool Key(string word, out KeyCode key) =>
        (key = Enum.GetValues<KeyCode>().FirstOrDefault(k => k.ToString().Equals(word, StringComparison.OrdinalIgnoreCase))) != KeyCode.None;

    /// <summary>
    /// Uses the invariant culture, so "0.5" parses the same in every locale.
    /// </summary>
    static bool Seconds(string word, out float seconds) =>
        float.TryParse(word, CultureInfo.InvariantCulture, out seconds);
}
