// A plain stand-in for the Unity engine: time, input, saved settings, the application, logs and gizmos.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine;

public static class Time
{
    public static float time { get; internal set; }
    /// <summary>
    /// Fixed at a sixtieth of a second, while Unity's is the measured length of the last frame.
    /// </summary>
    public static float deltaTime => 1 / 60f;
}

public enum KeyCode
{
    None,
    Space,
    A,
    D,
    R,
    Escape,
    Home
}

public static class Input
{
    public static readonly HashSet<KeyCode> held = new();
    internal static HashSet<KeyCode> previous = new();

    public static string inputString { get; set; } = "";

    public static bool GetKey(KeyCode key) => held.Contains(key);

    public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !previous.Contains(key);

    public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && previous.Contains(key);
}

public static class Application
{
    public static bool isPlaying { get; internal set; }

    public static void Quit()
    {
        PlayerPrefs.Save();
        isPlaying = false;
    }
}

public static class PlayerPrefs
{
    public static string path = "playerprefs.txt";
    static Dictionary<string, float> values = new();

    internal static void Load() => values = File.Exists(path)
        ? File.ReadLines(path).Select(line => line.Split('=', 2)).ToDictionary(pair => pair[0], pair => float.Parse(pair[1], CultureInfo.InvariantCulture))
        : new();

    public static bool HasKey(string key) => values.ContainsKey(key);

    /// <summary>
    /// A missing key throws here; Unity returns 0 from GetInt and GetFloat.
    /// </summary>
    public static int GetInt(string key) => (int)values[key];

    public static float GetFloat(string key) => values[key];

    public static void SetInt(string key, int value) => values[key] = value;

    public static void SetFloat(string key, float value) => values[key] = value;

    public static void Save() => File.WriteAllLines(path, values.Select(pair => pair.Key + "=" + pair.Value.ToString(CultureInfo.InvariantCulture)));
}

public static class Debug
{
    public static void LogWarning(object message) => System.Console.Error.WriteLine(message);
}

public static class Gizmos
{
    public static readonly List<(Vector3 from, Vector3 to)> lines = new();

    public static void DrawLine(Vector3 from, Vector3 to) => lines.Add((from, to));
}
