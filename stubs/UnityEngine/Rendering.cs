// Stand-in for the Unity engine: cameras, renderers, materials, textures, meshes, particles and the
// animator. A renderer is not rebuilt: these hold state and draw nothing; the camera does the math
// that the game asks of it (projection between world, viewport and screen).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
  public class Camera : Behaviour
  {
    public bool orthographic;
    public float orthographicSize = 5f;
    public float fieldOfView = 60f;
    public float nearClipPlane = 0.3f;
    public float depth;
    public int cullingMask = -1;
    public RenderTexture targetTexture;

    public static Camera main
    {
      get
      {
        foreach (var go in Engine.SceneObjects())
          if (go.activeInHierarchy && go.tag == "MainCamera" && go.camera != null && go.camera.enabled) return go.camera;
        return null;
      }
    }

    private float? _aspect;

    public float aspect
    {
      get { return _aspect ?? (float)Screen.width / Screen.height; }
      set { _aspect = value; }
    }

    /// <summary>
    /// Renders nothing, so a targetTexture keeps whatever it held, where Unity would draw the
    /// camera's view into it.
    /// </summary>
    public void Render()
    {
    }

    private Vector3 ViewToWorldDirection(Vector3 viewport)
    {
      var h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
      var local = new Vector3((viewport.x * 2f - 1f) * h * aspect, (viewport.y * 2f - 1f) * h, 1f);
      return transform.rotation * local;
    }

    public Vector3 WorldToViewportPoint(Vector3 position)
    {
      var p = WorldToScreenPoint(position);
      return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
    }

    public Vector3 WorldToScreenPoint(Vector3 position)
    {
      var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
      float vx, vy;
      if (orthographic)
      {
        vx = local.x / (orthographicSize * aspect) * 0.5f + 0.5f;
        vy = local.y / orthographicSize * 0.5f + 0.5f;
      }
      else
      {
        var h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * local.z;
        vx = h == 0f ? 0.5f : local.x / (h * aspect) * 0.5f + 0.5f;
        vy = h == 0f ? 0.5f : local.y / h * 0.5f + 0.5f;
      }
      return new Vector3(vx * Screen.width, vy * Screen.height, local.z);
    }

    public Vector3 ScreenToViewportPoint(Vector3 position)
    {
      return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
    }

    public Ray ViewportPointToRay(Vector3 position)
    {
      if (orthographic)
      {
        var offset = new Vector3((position.x * 2f - 1f) * orthographicSize * aspect, (position.y * 2f - 1f) * orthographicSize, nearClipPlane);
        return new Ray(transform.position + transform.rotation * offset, transform.forward);
      }
      // A perspective ray starts at the camera itself, not on the near plane as in Unity, so hit
      // distances come out longer by that gap.
      return new Ray(transform.position, ViewToWorldDirection(position));
    }

    public Ray ScreenPointToRay(Vector3 position)
    {
      return ViewportPointToRay(ScreenToViewportPoint(position));
    }
  }

  public class Renderer : Component
  {
    public bool enabled = true;
    private Material _material;
    private Material _sharedMaterial;

    public Material sharedMaterial
    {
      get { return _sharedMaterial; }
      set { _sharedMaterial = value; _material = null; }
    }

    /// <summary>As in Unity, the first read makes this renderer's own copy of the shared material.</summary>
    public Material material
    {
      get
      {
        if (_material == null) _material = _sharedMaterial == null ? new Material((Shader)null) : new Material(_sharedMaterial);
        return _material;
      }
      set { _material = value; _sharedMaterial = value; }
    }

    public bool isVisible
    {
      // No camera is consulted: unlike Unity, an enabled renderer on an active object counts as
      // visible even when off screen.
      get { return enabled && gameObject.activeInHierarchy; }
    }
  }

  public class MeshRenderer : Renderer
  {
  }

  public class SkinnedMeshRenderer : Renderer
  {
  }

  public class SpriteRenderer : Renderer
  {
    public Sprite sprite;
  }

  public class Material : Object
  {
    private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
    public Shader shader;
    public int renderQueue = 2000;

    private Material()
    {
    }

    public Material(Shader shader)
    {
      this.shader = shader;
    }

    public Material(Material source)
    {
      shader = source.shader;
      name = source.name;
      foreach (var pair in source._values) _values[pair.Key] = pair.Value;
    }

    public Color color
    {
      get { return GetColor("_Color"); }
      set { SetColor("_Color", value); }
    }

    public Texture mainTexture
    {
      get { return GetValue("_MainTex", (Texture)null); }
      set { SetTexture("_MainTex", value); }
    }

    public Vector2 mainTextureOffset
    {
      get { return GetValue("_MainTex_Offset", Vector2.zero); }
      set { _values["_MainTex_Offset"] = value; }
    }

    public Vector2 mainTextureScale
    {
      get { return GetValue("_MainTex_Scale", Vector2.one); }
      set { _values["_MainTex_Scale"] = value; }
    }

    private T GetValue<T>(string name, T fallback)
    {
      object v;
      return _values.TryGetValue(name, out v) ? (T)v : fallback;
    }

    /// <summary>A material here has every property that it has been given, and _Color.</summary>
    public bool HasProperty(string name)
    {
      return name == "_Color" || _values.ContainsKey(name);
    }

    public bool HasProperty(int nameID)
    {
      return HasProperty(Shader.NameOf(nameID));
    }

    public void SetFloat(string name, float value) { _values[name] = value; }
    public void SetFloat(int nameID, float value) { SetFloat(Shader.NameOf(nameID), value); }
    public float GetFloat(string name) { return GetValue(name, 0f); }
    public float GetFloat(int nameID) { return GetFloat(Shader.NameOf(nameID)); }
    public void SetColor(string name, Color value) { _values[name] = value; }
    public void SetColor(int nameID, Color value) { SetColor(Shader.NameOf(nameID), value); }
    public Color GetColor(string name) { return GetValue(name, Color.white); }
    public Color GetColor(int nameID) { return GetColor(Shader.NameOf(nameID)); }
    public void SetTexture(string name, Texture value) { _values[name] = value; }
    public void SetTextureOffset(string name, Vector2 value) { _values[name + "_Offset"] = value; }
    public void SetTextureScale(string name, Vector2 value) { _values[name + "_Scale"] = value; }
  }

  public class Shader : Object
  {
    private static readonly List<string> Names = new List<string>();

    public static int PropertyToID(string name)
    {
      var i = Names.IndexOf(name);
      if (i >= 0) return i;
      Names.Add(name);
      return Names.Count - 1;
    }

    internal static string NameOf(int id)
    {
      return Names[id];
    }

    public static Shader Find(string name)
    {
      // Any name gives a new shader, where Unity gives null for a shader it can't find.
      return new Shader { name = name };
    }

    public static void WarmupAllShaders()
    {
    }
  }

  public enum TextureFormat { ARGB32 = 5, RGBA32 = 4 }

  public class Texture : Object
  {
    public int width;
    public int height;
  }

  public class Texture2D : Texture
  {
    private Texture2D()
    {
    }

    public Texture2D(int width, int height, TextureFormat format, bool mipmap)
    {
      this.width = width;
      this.height = height;
    }

    /// <summary>Nothing is drawn here, so what is read back from the screen is black.</summary>
    public void ReadPixels(Rect source, int destX, int destY)
    {
    }

    public Color GetPixel(int x, int y)
    {
      return Color.black;
    }

    public void Apply()
    {
    }
  }

  public class RenderTexture : Texture
  {
    public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
    {
      return new RenderTexture { width = width, height = height };
    }

    public static void ReleaseTemporary(RenderTexture temp)
    {
    }
  }

  public static class Graphics
  {
    public static void Blit(RenderTexture source, RenderTexture dest, Material mat)
    {
    }
  }

  public class Mesh : Object
  {
    public Vector3[] vertices;
    public int[] triangles;
    public Vector2[] uv;
    public Vector2[] uv1;
    public Color[] colors;
    /// <summary>
    /// A plain field: unlike Unity, assigning vertices does not recompute it.
    /// </summary>
    public Bounds bounds;

    public void RecalculateNormals()
    {
    }
  }

  public class MeshFilter : Component
  {
    public Mesh sharedMesh;

    public Mesh mesh
    {
      // Returns the shared mesh itself, so edits reach every filter sharing it; Unity's getter
      // first gives this filter its own copy.
      get { return sharedMesh; }
      set { sharedMesh = value; }
    }
  }

  public class Sprite : Object
  {
  }

  public class ParticleSystem : Component
  {
    public struct Particle
    {
      public float lifetime { get; set; }
    }

    public Color startColor = Color.white;
    public float startLifetime = 1f;
    public float duration = 1f;
    public float playbackSpeed = 1f;
    public bool enableEmission = true;

    public int particleCount { get; private set; }

    public void Emit(int count)
    {
      particleCount += count;
    }

    public int GetParticles(Particle[] particles)
    {
      // Unlike Unity, the array is not filled; only the count comes back, capped at the array's
      // length.
      return Math.Min(particles.Length, particleCount);
    }

    public void SetParticles(Particle[] particles, int size)
    {
      particleCount = size;
    }
  }

  /// <summary>The animator's clips; with no state machine here, the first one is the state that plays.</summary>
  public class RuntimeAnimatorController : Object
  {
    public AnimationClip[] animationClips = new AnimationClip[0];
  }

  public class AnimationClip : Object
  {
    public float length;
    public AnimationEvent[] events = new AnimationEvent[0];
  }

  /// <summary>A function of the animated object's scripts, called when the clip passes its time.</summary>
  [Serializable]
  public class AnimationEvent
  {
    public float time;
    public string functionName;
  }

  public class Avatar : Object
  {
  }

  /// <summary>Keeps its parameters; there is no state machine: the controller's first clip plays once, at speed,
  /// and calls its events' functions on the object.</summary>
  public class Animator : Behaviour
  {
    private readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();
    private float _clipTime;
    public float speed = 1f;
    public float playbackTime;
    public Avatar avatar;
    public RuntimeAnimatorController runtimeAnimatorController;

    public static int StringToHash(string name)
    {
      var hash = 0;
      // Hashes differ from Unity's: "ab" gives 97*31+98 = 3105 here.
      foreach (var c in name) hash = hash * 31 + c;
      return hash;
    }

    public void SetInteger(int id, int value) { _parameters[id] = value; }
    public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
    public void SetFloat(int id, float value) { _parameters[id] = value; }
    public void SetTrigger(int id) { _parameters[id] = true; }
    public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
    public void ResetTrigger(int id) { _parameters.Remove(id); }
    public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }

    internal void Evaluate(float deltaTime)
    {
      if (runtimeAnimatorController == null || runtimeAnimatorController.animationClips.Length == 0) return;
      var clip = runtimeAnimatorController.animationClips[0];
      var from = _clipTime;
      _clipTime = Mathf.Min(_clipTime + deltaTime * speed, clip.length);
      // An event fires when its time is past the previous clip time and not past the new one, so
      // one at time 0 never fires, unlike Unity's.
      foreach (var e in clip.events)
        if (e.time > from && e.time <= _clipTime && !destroyed) gameObject.SendMessage(e.functionName);
    }
  }

  [Serializable]
  public struct Keyframe
  {
    public float time;
    public float value;

    public Keyframe(float time, float value)
    {
      this.time = time;
      this.value = value;
    }
  }

  /// <summary>Evaluate interpolates between the keys (linearly) and holds the ends.</summary>
  [Serializable]
  public class AnimationCurve
  {
    [SerializeField] private Keyframe[] m_Keys;

    private AnimationCurve() : this(null)
    {
    }

    public AnimationCurve(params Keyframe[] keys)
    {
      m_Keys = keys ?? new Keyframe[0];
    }

    public Keyframe[] keys
    {
      get { return (Keyframe[])m_Keys.Clone(); }
      set { m_Keys = value; }
    }

    public int length
    {
      get { return m_Keys.Length; }
    }

    public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
    {
      return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
    }

    public float Evaluate(float time)
    {
      if (m_Keys.Length == 0) return 0f;
      if (time <= m_Keys[0].time) return m_Keys[0].value;
      for (var i = 1; i < m_Keys.Length; i++)
      {
        if (time > m_Keys[i].time) continue;
        var a = m_Keys[i - 1];
        var b = m_Keys[i];
        // Straight lines between keys, without the tangents Unity uses: keys (0,0) and (2,10) give
        // 2.5 at time 0.5.
        return b.time == a.time ? b.value : a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
      }
      return m_Keys[m_Keys.Length - 1].value;
    }
  }
}
