// A plain stand-in for the Unity engine: the built-in components that the game's scripts use.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public class Light : Behaviour
{
    public Color color;
}

public class Canvas : Behaviour
{
}

public class Collider : Component
{
}

public class MeshRenderer : Component
{
    public bool enabled = true;
}

public class Collision
{
    public GameObject gameObject { get; init; }
}

public class Rigidbody : Component
{
    public Vector3 velocity;

    /// <summary>
    /// Unity divides the force by the body's mass and applies it in the physics step, with gravity.
    /// This stub adds force × deltaTime straight to velocity, as if the mass were 1, with no
    /// gravity.
    /// </summary>
    public void AddRelativeForce(Vector3 force)
    {
        var angles = transform.eulerAngles * (MathF.PI / 180);
        float x = force.x, y = force.y, z = force.z;
        (x, y) = Turn(x, y, angles.z);
        (y, z) = Turn(y, z, angles.x);
        (z, x) = Turn(z, x, angles.y);
        velocity += new Vector3(x, y, z) * Time.deltaTime;
    }

    static (float, float) Turn(float a, float b, float angle) =>
        (a * MathF.Cos(angle) - b * MathF.Sin(angle), a * MathF.Sin(angle) + b * MathF.Cos(angle));
}

public class ParticleSystem : Component
{
    bool emitting = true;
    MinMaxGradient color;

    public bool isPlaying { get; private set; }
    public EmissionModule emission => new() { system = this };
    public MainModule main => new() { system = this };

    public void Play() => isPlaying = true;

    public struct EmissionModule
    {
        internal ParticleSystem system;

        public bool enabled { get => system.emitting; set => system.emitting = value; }
    }

    public struct MainModule
    {
        internal ParticleSystem system;

        public MinMaxGradient startColor { get => system.color; set => system.color = value; }
    }

    public struct MinMaxGradient
    {
        public Color color;

        public static implicit operator MinMaxGradient(Color color) => new() { color = color };
    }
}

public class Animator : Behaviour
{
    public readonly HashSet<string> triggers = new();

    public string state { get; private set; } = "";

    public void SetTrigger(string name) => triggers.Add(name);

    public void ResetTrigger(string name) => triggers.Remove(name);

    public void Play(string stateName) => state = stateName;
}

public class AudioClip : Object
{
    public float length { get; init; }
}

public class AudioSource : Behaviour
{
    float? started;

    public AudioClip clip;
    public float volume, pitch;
    public bool loop;
    public bool isPlaying => started != null && (loop || Time.time - started < clip.length);

    public void Play() => started = Time.time;

    public void Stop() => started = null;
}
