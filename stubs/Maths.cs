// Stands in for Unity's maths types; this is not Unity.
using System;
using Numerics = System.Numerics;

namespace UnityEngine;

public record struct Vector2(float x, float y);

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

    public static Vector3 up => new(0, 1, 0);

    public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
    public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
    public static Vector3 operator *(Vector3 v, float f) => new(v.x * f, v.y * f, v.z * f);

    public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
    {
        t = Mathf.Clamp(t, 0, 1);
        return new(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
    }

    public override string ToString() => FormattableString.Invariant($"({x:0.00}, {y:0.00}, {z:0.00})");
}

public struct Quaternion
{
    internal Numerics.Quaternion value;

    public static Quaternion identity => new() { value = Numerics.Quaternion.Identity };

    // Degrees, turned about z, x, then y as in Unity
    public static Quaternion Euler(Vector3 angles)
    {
        float radians = MathF.PI / 180;
        return new() { value = Numerics.Quaternion.CreateFromYawPitchRoll(angles.y * radians, angles.x * radians, angles.z * radians) };
    }

    public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => new() { value = Numerics.Quaternion.Lerp(a.value, b.value, Mathf.Clamp(t, 0, 1)) };
}

public static class Mathf
{
    public const float PI = MathF.PI;

    public static float Atan2(float y, float x) => MathF.Atan2(y, x);
    public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
}

public record struct Color(float r, float g, float b, float a)
{
    public static Color operator *(Color c, float f) => new(c.r * f, c.g * f, c.b * f, c.a * f);

    // Hue, saturation and value, each from 0 to 1
    public static void RGBToHSV(Color rgb, out float H, out float S, out float V)
    {
        V = Math.Max(rgb.r, Math.Max(rgb.g, rgb.b));
        float delta = V - Math.Min(rgb.r, Math.Min(rgb.g, rgb.b));
        S = V > 0 ? delta / V : 0;
        float sector = delta == 0 ? 0 : V == rgb.r ? (rgb.g - rgb.b) / delta + 6 : V == rgb.g ? (rgb.b - rgb.r) / delta + 2 : (rgb.r - rgb.g) / delta + 4;
        H = sector % 6 / 6;
    }

    public static Color HSVToRGB(float H, float S, float V)
    {
        // Each channel from its offset on the hue circle
        float Channel(float offset)
        {
            float k = (offset + H * 6) % 6;
            return V - V * S * Math.Clamp(Math.Min(k, 4 - k), 0, 1);
        }
        return new(Channel(5), Channel(3), Channel(1), 1);
    }

    public override string ToString() => FormattableString.Invariant($"RGBA({r:0.00}, {g:0.00}, {b:0.00}, {a:0.00})");
}

public static class Random
{
    private static readonly System.Random generator = new();

    /// <summary>
    /// NextSingle never returns 1, so max itself never comes back here, unlike Unity, whose float
    /// Range includes max.
    /// </summary>
    public static float Range(float min, float max) => min + (max - min) * generator.NextSingle();

    // The max is left out
    public static int Range(int min, int max) => generator.Next(min, max);

    public static Vector3 insideUnitSphere
    {
        get
        {
            var point = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
            return point.x * point.x + point.y * point.y + point.z * point.z <= 1 ? point : insideUnitSphere;
        }
    }
}
