// Stand-in for the Unity engine: colliders and plain physics queries over the colliders in the scene
// (axis-aligned boxes; no simulation).
using System.Linq;

namespace UnityEngine
{
  public struct Bounds
  {
    public Vector3 center;
    public Vector3 size;

    public Bounds(Vector3 center, Vector3 size)
    {
      this.center = center;
      this.size = size;
    }

    public Vector3 min { get { return center - size / 2f; } }
    public Vector3 max { get { return center + size / 2f; } }
  }

  public struct Ray
  {
    public Vector3 origin;
    public Vector3 direction;

    public Ray(Vector3 origin, Vector3 direction)
    {
      this.origin = origin;
      this.direction = direction.normalized;
    }

    public Vector3 GetPoint(float distance)
    {
      return origin + direction * distance;
    }
  }

  public struct RaycastHit
  {
    public Vector3 point;
    public float distance;
    public Collider collider;
  }

  public static class LayerMask
  {
    private static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

    /// <summary>The built-in layers, then the game's own, numbered from 16 in the order first asked (the game
    /// uses some layers by number below that: 13, 14).</summary>
    private static readonly System.Collections.Generic.List<string> UserLayers = new System.Collections.Generic.List<string>();

    public static int NameToLayer(string layerName)
    {
      var i = System.Array.IndexOf(Names, layerName);
      if (i >= 0) return i;
      // Unlike Unity, which gives -1 for a name not set up, an unknown name gets the next number
      // from 16: the first such name 16, the next 17.
      if (!UserLayers.Contains(layerName)) UserLayers.Add(layerName);
      return 16 + UserLayers.IndexOf(layerName);
    }
  }

  /// <summary>A box collider: center and size in local space.</summary>
  public class Collider : Component
  {
    public bool enabled = true;
    public Vector3 center;
    public Vector3 size = Vector3.one;

    /// <summary>The world-space box around the (rotated, scaled) local box.</summary>
    public Bounds bounds
    {
      get
      {
        Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
        for (var i = 0; i < 8; i++)
        {
          var corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
          var p = transform.TransformPoint(center + Vector3.Scale(corner, size));
          min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
          max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
        }
        return new Bounds((min + max) / 2f, max - min);
      }
    }
  }

  public class Collider2D : Behaviour
  {
    internal virtual Bounds LocalBounds
    {
      // A 2D collider other than a box has empty bounds at its position here, not its shape's
      // extent.
      get { return new Bounds(Vector3.zero, Vector3.zero); }
    }

    public Bounds bounds
    {
      get
      {
        var b = LocalBounds;
        // Rotation is ignored and the offset is not scaled, unlike Unity's bounds, which enclose
        // the rotated, scaled shape.
        return new Bounds(transform.position + (Vector3)b.center, Vector3.Scale(b.size, transform.lossyScale));
      }
    }
  }

  public class BoxCollider2D : Collider2D
  {
    public Vector2 center;
    public Vector2 size = Vector2.one;

    internal override Bounds LocalBounds
    {
      get { return new Bounds(center, size); }
    }
  }

  public class Rigidbody2D : Component
  {
  }

  public static class Physics
  {
    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
    {
      hitInfo = new RaycastHit { distance = float.MaxValue };
      foreach (var c in Object.FindObjectsOfType<Collider>())
      {
        if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
        float d;
        if (Hit(ray, c.bounds, out d) && d <= distance && d < hitInfo.distance)
          hitInfo = new RaycastHit { distance = d, point = ray.GetPoint(d), collider = c };
      }
      return hitInfo.collider != null;
    }

    private static bool Hit(Ray ray, Bounds b, out float distance)
    {
      float near = 0f, far = float.MaxValue;
      distance = 0f;
      for (var axis = 0; axis < 3; axis++)
      {
        var o = axis == 0 ? ray.origin.x : axis == 1 ? ray.origin.y : ray.origin.z;
        var d = axis == 0 ? ray.direction.x : axis == 1 ? ray.direction.y : ray.direction.z;
        var min = axis == 0 ? b.min.x : axis == 1 ? b.min.y : b.min.z;
        var max = axis == 0 ? b.max.x : axis == 1 ? b.max.y : b.max.z;
        if (Mathf.Abs(d) < 1E-9f)
        {
          if (o < min || o > max) return false;
          continue;
        }
        var t1 = (min - o) / d;
        var t2 = (max - o) / d;
        near = Mathf.Max(near, Mathf.Min(t1, t2));
        far = Mathf.Min(far, Mathf.Max(t1, t2));
        if (near > far) return false;
      }
      // A ray starting inside a box hits it at distance 0, where Unity misses colliders that
      // contain the ray's origin.
      distance = near;
      return true;
    }
  }

  public static class Physics2D
  {
    private static Collider2D[] Candidates(int layerMask)
    {
      return Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0).ToArray();
    }

    public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
    {
      return Candidates(layerMask).FirstOrDefault(c =>
      {
        var b = c.bounds;
        var x = Mathf.Clamp(point.x, b.min.x, b.max.x) - point.x;
        var y = Mathf.Clamp(point.y, b.min.y, b.max.y) - point.y;
        return x * x + y * y <= radius * radius;
      });
    }

    public static int OverlapAreaNonAlloc(Vector2 pointA, Vector2 pointB, Collider2D[] results, int layerMask = -5)
    {
      float minX = Mathf.Min(pointA.x, pointB.x), maxX = Mathf.Max(pointA.x, pointB.x);
      float minY = Mathf.Min(pointA.y, pointB.y), maxY = Mathf.Max(pointA.y, pointB.y);
      var count = 0;
      foreach (var c in Candidates(layerMask))
      {
        var b = c.bounds;
        if (b.max.x < minX || b.min.x > maxX || b.max.y < minY || b.min.y > maxY) continue;
        if (count == results.Length) break;
        results[count++] = c;
      }
      return count;
    }
  }
}
