// A plain stand-in for the Unity engine: the host's side, which builds the scenes and runs the frames.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine;

public static class Engine
{
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    public static readonly List<GameObject> objects = new();
    internal static readonly List<Component> components = new();
    internal static readonly List<Object> doomed = new();
    internal static Action[] scenes;
    internal static int scene, pendingScene = -1;
    static readonly Stopwatch clock = Stopwatch.StartNew();
    static FrameContext context;
    static bool building;
    static double due;

    public static void Play(params Action[] scenes)
    {
        foreach (var o in objects.ToArray())
            Remove(o);
        pendingScene = -1;
        Input.held.Clear();
        PlayerPrefs.Load();
        Time.time = 0;
        Application.isPlaying = true;
        SynchronizationContext.SetSynchronizationContext(context = new FrameContext());
        Engine.scenes = scenes;
        Load(0);
    }

    public static void Frame()
    {
        if (!Application.isPlaying)
            return;
        var now = clock.Elapsed.TotalSeconds;
        if (due > now)
            Thread.Sleep(TimeSpan.FromSeconds(due - now));
        due = Math.Max(due, now) + Time.deltaTime;
        Time.time += Time.deltaTime;

        var behaviours = components.OfType<MonoBehaviour>().ToArray();
        foreach (var behaviour in behaviours.Where(b => !b.started && b.gameObject.activeInHierarchy))
        {
            behaviour.started = true;
            Call(behaviour, "Start");
        }
        foreach (var behaviour in behaviours.Where(b => b.started && b.gameObject.activeInHierarchy))
            Call(behaviour, "Update");

        context.Run();
        // Bodies move here, after Update and the posted continuations, while Unity runs its
        // physics step before Update.
        foreach (var body in components.OfType<Rigidbody>())
            body.transform.position += body.velocity * Time.deltaTime;
        if (pendingScene >= 0)
        {
            var index = pendingScene;
            pendingScene = -1;
            Load(index);
        }
        foreach (var o in doomed.ToArray())
            Remove(o);
        doomed.Clear();
        Input.previous = new HashSet<KeyCode>(Input.held);
        Input.inputString = "";
    }

    public static void Run(float seconds)
    {
        for (var i = 0; i < Math.Round(seconds * 60); i++)
            Frame();
    }

    public static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, Members).SetValue(target, value);

    internal static void Call(object target, string method, object value = null)
    {
        var info = target.GetType().GetMethod(method, Members);
        info?.Invoke(target, info.GetParameters().Length == 0 ? null : new[] { value });
    }

    internal static void Wake(GameObject gameObject)
    {
        if (building || !gameObject.activeInHierarchy)
            return;
        foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToArray())
        {
            behaviour.awoken = true;
            Call(behaviour, "Awake");
        }
        foreach (var child in gameObject.transform.children.ToArray())
            Wake(child.gameObject);
    }

    internal static GameObject Root(GameObject gameObject) =>
        gameObject.transform.parent == null ? gameObject : Root(gameObject.transform.parent.gameObject);

    static void Load(int index)
    {
        foreach (var o in objects.Where(o => !Root(o).kept).ToArray())
            Remove(o);
        scene = index;
        var first = objects.Count;
        building = true;
        scenes[index]();
        building = false;
        foreach (var o in objects.Skip(first).ToArray())
            Wake(o);
    }

    static void Remove(Object target)
    {
        target.destroyed = true;
        if (target is Component component)
            components.Remove(component);
        if (target is not GameObject gameObject)
            return;
        objects.Remove(gameObject);
        foreach (var part in gameObject.components)
            Remove(part);
        foreach (var child in gameObject.transform.children)
            Remove(child.gameObject);
    }

    sealed class FrameContext : SynchronizationContext
    {
        readonly ConcurrentQueue<Action> queue = new();

        public override void Post(SendOrPostCallback callback, object state) => queue.Enqueue(() => callback(state));

        public void Run()
        {
            while (queue.TryDequeue(out var work))
                work();
        }
    }
}
