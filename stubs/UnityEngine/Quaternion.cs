// Stand-in for the Unity engine: Quaternion, with Unity's Euler order (Z, then X, then Y).
using System;

namespace UnityEngine
{
  [Serializable]
  public struct Quaternion
  {
    public float x;
    public float y;
    public float z;
    public float w;

    public Quaternion(float x, float y, float z, float w)
    {
      this.x = x;
      this.y = y;
      this.z = z;
      this.w = w;
    }

    public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
      var n = axis.normalized;
      var half = angle * Mathf.Deg2Rad * 0.5f;
      var s = Mathf.Sin(half);
      return new Quaternion(n.x * s, n.y * s, n.z * s, Mathf.Cos(half));
    }

    public static Quaternion Euler(float x, float y, float z)
    {
      return AngleAxis(y, new Vector3(0, 1, 0)) * AngleAxis(x, new Vector3(1, 0, 0)) * AngleAxis(z, new Vector3(0, 0, 1));
    }

    public static Quaternion Euler(Vector3 euler)
    {
      return Euler(euler.x, euler.y, euler.z);
    }

    public static Quaternion Inverse(Quaternion q)
    {
      var n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
      return n == 0f ? identity : new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
    }

    public static Quaternion FromToRotation(Vector3 from, Vector3 to)
    {
      var f = from.normalized;
      var t = to.normalized;
      var dot = Vector3.Dot(f, t);
      if (dot < -0.999999f)
      {
        var axis = Vector3.Cross(new Vector3(1, 0, 0), f);
        if (axis.sqrMagnitude < 1E-06f) axis = Vector3.Cross(new Vector3(0, 1, 0), f);
        return AngleAxis(180f, axis);
      }
      var c = Vector3.Cross(f, t);
      return Normalize(new Quaternion(c.x, c.y, c.z, 1f + dot));
    }

    public static Quaternion LookRotation(Vector3 forward)
    {
      return LookRotation(forward, new Vector3(0, 1, 0));
    }

    public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
    {
      var f = forward.normalized;
      // A zero forward gives identity with no message, where Unity also logs that the viewing
      // vector is zero.
      if (f.sqrMagnitude < 1E-10f) return identity;
      var r = Vector3.Cross(upwards, f).normalized;
      if (r.sqrMagnitude < 1E-10f) return FromToRotation(new Vector3(0, 0, 1), f);
      var u = Vector3.Cross(f, r);
      // From the rotation matrix whose columns are r, u, f.
      float m00 = r.x, m01 = u.x, m02 = f.x, m10 = r.y, m11 = u.y, m12 = f.y, m20 = r.z, m21 = u.z, m22 = f.z;
      var trace = m00 + m11 + m22;
      Quaternion q;
      if (trace > 0f)
      {
        var s = Mathf.Sqrt(trace + 1f) * 2f;
        q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
      }
      else if (m00 > m11 && m00 > m22)
      {
        var s = Mathf.Sqrt(1f + m00 - m11 - m22) * 2f;
        q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
      }
      else if (m11 > m22)
      {
        var s = Mathf.Sqrt(1f + m11 - m00 - m22) * 2f;
        q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
      }
      else
      {
        var s = Mathf.Sqrt(1f + m22 - m00 - m11) * 2f;
        q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
      }
      return Normalize(q);
    }

    public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
    {
      t = Mathf.Clamp01(t);
      if (a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0f) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
      return Normalize(new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t));
    }

    private static Quaternion Normalize(Quaternion q)
    {
      var n = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
      return n < 1E-10f ? identity : new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
    }

    public static Quaternion operator *(Quaternion a, Quaternion b)
    {
      return new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
        a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
      var u = new Vector3(q.x, q.y, q.z);
      var t = Vector3.Cross(u, v) * 2f;
      return v + t * q.w + Vector3.Cross(u, t);
    }

    public static bool operator ==(Quaternion a, Quaternion b)
    {
      return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w > 0.999999f;
    }

    public static bool operator !=(Quaternion a, Quaternion b)
    {
      return !(a == b);
    }

    /// <summary>
    /// Unlike Unity, whose Equals compares the four components exactly, this uses the tolerant dot
    /// test of ==, so nearly equal quaternions are Equal yet may hash differently.
    /// </summary>
    public override bool Equals(object other) { return other is Quaternion && this == (Quaternion)other; }
    public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
    public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
  }
}
