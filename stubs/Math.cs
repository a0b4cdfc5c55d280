// A plain stand-in for the Unity engine: vectors, colours and animation curves.
using System;

namespace UnityEngine;

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

    public static Vector3 up => new(0, 1, 0);
    public static Vector3 forward => new(0, 0, 1);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);

    public static Vector3 operator -(Vector3 a) => new(-a.x, -a.y, -a.z);

    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);

    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a * (1 - Math.Clamp(t, 0, 1)) + b * Math.Clamp(t, 0, 1);

    public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
}

/// <summary>
/// Unlike Unity's Color, this stub has no alpha channel.
/// </summary>
public struct Color
{
    public float r, g, b;

    public Color(float r, float g, float b) => (this.r, this.g, this.b) = (r, g, b);

    public static void RGBToHSV(Color rgbColor, out float H, out float S, out float V)
    {
        float r = rgbColor.r, g = rgbColor.g, b = rgbColor.b;
        V = Math.Max(r, Math.Max(g, b));
        var range = V - Math.Min(r, Math.Min(g, b));
        S = V == 0 ? 0 : range / V;
        H = range == 0 ? 0 : V == r ? (g - b) / range : V == g ? 2 + (b - r) / range : 4 + (r - g) / range;
        H = (H / 6 + 1) % 1;
    }

    public static Color HSVToRGB(float H, float S, float V)
    {
        float Channel(float n)
        {
            var k = (n + H * 6) % 6;
            return V - V * S * Math.Clamp(Math.Min(k, 4 - k), 0, 1);
        }
        return new Color(Channel(5), Channel(3), Channel(1));
    }
}

public enum WrapMode
{
    Clamp,
    Loop,
    PingPong
}

public struct Keyframe
{
    public float time, value;

    public Keyframe(float time, float value) => (this.time, this.value) = (time, value);
}

public class AnimationCurve
{
    readonly Keyframe[] keys;
    public WrapMode postWrapMode;

    public AnimationCurve(params Keyframe[] keys) => this.keys = keys;

    public float Evaluate(float time)
    {
        float start = keys[0].time, length = keys[^1].time - start, t = time - start;
        if (t > length && length > 0 && postWrapMode != WrapMode.Clamp)
        {
            t %= postWrapMode == WrapMode.Loop ? length : 2 * length;
            if (t > length)
                t = 2 * length - t;
        }
        time = start + t;
        if (t <= 0)
            return keys[0].value;
        var i = 1;
        while (i < keys.Length - 1 && keys[i].time < time)
            i++;
        Keyframe from = keys[i - 1], to = keys[i];
        // Flat tangents at both keys make a smooth step between them.
        var u = Math.Clamp((time - from.time) / (to.time - from.time), 0, 1);
        return from.value + (to.value - from.value) * u * u * (3 - 2 * u);
    }
}
