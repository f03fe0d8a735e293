/*
 * Small float and vector helpers: approximate inverse square root via bit reinterpretation, range
 * ping-pong, 90° rotation, component replacement and division.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public static class MathUtil 
{
    #region Fast calculations
    //http://en.wikipedia.org/wiki/Fast_inverse_square_root
    // computes 1.0f / sqrtf(value)
    public static float FastInvSqrt(float value)
    {
        IntFloatUnion u;
        u.I = 0; // just to quiet down compiler warnings.
        u.F = value;
        u.I = 0x5f3759df - (u.I >> 1);
        return u.F * (1.5f - 0.5f * value * u.F * u.F);
    }

    public static float FastMagnitude(this Vector3 vector)
    {
        return FastInvSqrt(vector.sqrMagnitude);
    }
    #endregion

    /// <summary>
    /// Both fields sit at offset 0, so they share the same 32 bits.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct IntFloatUnion
    {
        [FieldOffset(0)]
        public int I;
        [FieldOffset(0)]
        public float F;
    }

    /// <summary>
    /// Shifts into [0, range], bounces, then shifts back. For example, value 7, min 2, max 5 gives
    /// range 3 and local 5; PingPong(5, 3) is 1, and the result is 3.
    /// </summary>
    public static float PingPong(float value, float min, float max)
    {
        float range = max - min;
        float localVal = value - min;
        return Mathf.PingPong(localVal, range) + min;
    }

    /// <summary>
    /// Counterclockwise quarter turn: (1, 0) becomes (0, 1).
    /// </summary>
    public static Vector2 Rotate90(this Vector2 v)
    {
        return new Vector2(-v.y, v.x);
    }

    /// <summary>
    /// Vector3 is a struct, so v is a copy; the caller's vector is unchanged and the modified copy
    /// is returned.
    /// </summary>
    public static Vector3 WithX(this Vector3 v, float x)
    {
        v.x = x;
        return v;
    }
    public static Vector3 WithY(this Vector3 v, float y)
    {
        v.y = y;
        return v;
    }
    public static Vector3 WithZ(this Vector3 v, float z)
    {
        v.z = z;
        return v;
    }

    public static Vector3 ElementwiseDivide(this Vector3 v1, Vector3 v2)
    {
        // Component by component; a zero in v2 yields infinity or NaN under float rules.
        return new Vector3(v1.x / v2.x, v1.y / v2.y, v1.z / v2.z);
    }

    public static Color WithA(this Color c, float a)
    {
        c.a = a;
        return c;
    }
}
