// Stand-in for the Unity engine: Mathf and Random, with Unity's rules.
using System;

namespace UnityEngine
{
  public static class Mathf
  {
    public const float PI = (float)Math.PI;
    public const float Deg2Rad = PI / 180f;

    public static float Abs(float f) { return Math.Abs(f); }
    public static int Abs(int i) { return Math.Abs(i); }
    public static float Sin(float f) { return (float)Math.Sin(f); }
    public static float Cos(float f) { return (float)Math.Cos(f); }
    public static float Tan(float f) { return (float)Math.Tan(f); }
    public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
    public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
    public static float Min(float a, float b) { return a < b ? a : b; }
    public static int Min(int a, int b) { return a < b ? a : b; }
    public static float Max(float a, float b) { return a > b ? a : b; }
    public static int Max(int a, int b) { return a > b ? a : b; }
    public static float Round(float f) { return (float)Math.Round(f, MidpointRounding.ToEven); }
    public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }
    public static int FloorToInt(float f) { return (int)Math.Floor(f); }
    public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
    public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
    public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
    public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
    public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
    public static float InverseLerp(float a, float b, float value) { return a != b ? Clamp01((value - a) / (b - a)) : 0f; }
    public static float Repeat(float t, float length) { return Clamp(t - (float)Math.Floor(t / length) * length, 0f, length); }

    public static float PingPong(float t, float length)
    {
      t = Repeat(t, length * 2f);
      return length - Abs(t - length);
    }

    public static float MoveTowards(float current, float target, float maxDelta)
    {
      return Abs(target - current) <= maxDelta ? target : current + Sign(target - current) * maxDelta;
    }

    public static bool Approximately(float a, float b)
    {
      return Abs(b - a) < Max(1E-06f * Max(Abs(a), Abs(b)), 1.1754944E-38f * 8f);
    }
  }

  public static class Random
  {
    // RANDOM_SEED, when set, seeds the draws, so that runs on the same commands end alike; else the clock does.
    private static System.Random Source = int.TryParse(Environment.GetEnvironmentVariable("RANDOM_SEED"), out var seed)
      ? new System.Random(seed) : new System.Random();

    public static void InitState(int seed)
    {
      // One seed gives other numbers here than in Unity, whose generator is not System.Random.
      Source = new System.Random(seed);
    }

    public static float value
    {
      get { return (float)Source.NextDouble(); }
    }

    /// <summary>A float between min and max, both included.</summary>
    public static float Range(float min, float max)
    {
      return min + (max - min) * (float)Source.NextDouble();
    }

    /// <summary>An int from min, included, to max, excluded (min when they are equal).</summary>
    public static int Range(int min, int max)
    {
      return max <= min ? min : Source.Next(min, max);
    }
  }
}
