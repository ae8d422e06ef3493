// A plain stand-in for the Unity engine's value types: only the members that the game, example/ and
// tests/ call, with the maths that they rely on. Rotations are about z alone.
using System;

namespace UnityEngine;

public struct Vector2(float x, float y)
{
    public float x = x, y = y;

    public static Vector2 one => new Vector2(1, 1);
    public float magnitude => MathF.Sqrt(x * x + y * y);

    public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);

    public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;

    public static float Angle(Vector2 from, Vector2 to)
    {
        var lengths = from.magnitude * to.magnitude;
        return lengths == 0 ? 0 : MathF.Acos(Math.Clamp((from.x * to.x + from.y * to.y) / lengths, -1, 1)) * 180 / MathF.PI;
    }
}

public struct Vector3(float x, float y, float z = 0)
{
    public float x = x, y = y, z = z;

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

    /// <summary>
    /// Prints x and y only; Unity's also prints z.
    /// </summary>
    public override string ToString() => $"({x:0.00}, {y:0.00})";
}

public struct Quaternion
{
    float _z, _w;

    public static Quaternion identity => Euler(0, 0, 0);
    public Vector3 eulerAngles => new Vector3(0, 0, (MathF.Atan2(_z, _w) * 360 / MathF.PI + 360) % 360);

    public static Quaternion Euler(float x, float y, float z) =>
        new Quaternion { _z = MathF.Sin(z * MathF.PI / 360), _w = MathF.Cos(z * MathF.PI / 360) };
}

public struct Color(float r, float g, float b, float a = 1)
{
    public float r = r, g = g, b = b, a = a;

    public static Color red => new Color(1, 0, 0);
    public static Color white => new Color(1, 1, 1);
}

public static class Mathf
{
    public static float Max(float a, float b) => Math.Max(a, b);
    public static float Min(float a, float b) => Math.Min(a, b);
}

public struct Keyframe
{
    public float time, value, inTangent, outTangent;
}

public class AnimationCurve
{
    readonly Keyframe[] _keys;

    public AnimationCurve(params Keyframe[] keys)
    {
        _keys = (Keyframe[])keys.Clone();
    }

    // Weight 0 alone: both tangents become the slope between the key's neighbours (its one at an end).
    public void SmoothTangents(int index, float weight)
    {
        var before = _keys[Math.Max(index - 1, 0)];
        var after = _keys[Math.Min(index + 1, _keys.Length - 1)];
        var span = after.time - before.time;
        _keys[index].inTangent = _keys[index].outTangent = span == 0 ? 0 : (after.value - before.value) / span;
    }

    // Cubic Hermite between the two keys around the time, held at the first and last values.
    public float Evaluate(float time)
    {
        var i = 0;
        time = Math.Clamp(time, _keys[0].time, _keys[^1].time);
        while (i < _keys.Length - 2 && _keys[i + 1].time <= time)
        {
            i++;
        }
        Keyframe k0 = _keys[i], k1 = _keys[Math.Min(i + 1, _keys.Length - 1)];
        float span = k1.time - k0.time, s = span == 0 ? 1 : (time - k0.time) / span;
        return (2 * s * s * s - 3 * s * s + 1) * k0.value + (s * s * s - 2 * s * s + s) * span * k0.outTangent
            + (3 * s * s - 2 * s * s * s) * k1.value + (s * s * s - s * s) * span * k1.inTangent;
    }
}

public enum GradientMode { Blend }

public class Gradient
{
    public GradientColorKey[] colorKeys;
    public GradientAlphaKey[] alphaKeys;
    public GradientMode mode;
}

public struct GradientColorKey(Color color, float time)
{
    public Color color = color;
    public float time = time;
}

public struct GradientAlphaKey(float alpha, float time)
{
    public float alpha = alpha, time = time;
}
