// Stand-in for the Unity engine: Resources, reading the JSON data files and text assets of the data folder;
// an asset loaded twice is the same object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
  public class TextAsset : Object
  {
    public string text { get; internal set; }

    public byte[] bytes
    {
      get { return System.Text.Encoding.UTF8.GetBytes(text); }
    }
  }

  public static class Resources
  {
    private static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

    public static T Load<T>(string path) where T : Object
    {
      return Load(path, typeof(T)) as T;
    }

    public static Object Load(string path)
    {
      return Load(path, typeof(Object));
    }

    public static Object Load(string path, Type type)
    {
      var asset = LoadAsset(path.Trim('/'));
      if (asset is GameObject && typeof(Component).IsAssignableFrom(type)) return ((GameObject)asset).GetComponent(type);
      return type.IsInstanceOfType(asset) ? asset : null;
    }

    public static T[] LoadAll<T>(string path) where T : Object
    {
      return LoadAll(path, typeof(T)).Cast<T>().ToArray();
    }

    public static Object[] LoadAll(string path, Type type)
    {
      var folder = Path.Combine(Engine.DataFolder, path.Trim('/'));
      if (!Directory.Exists(folder)) return new Object[0];
      return Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
        .Select(f => Path.GetRelativePath(Engine.DataFolder, f).Replace('\\', '/'))
        .Select(f => Load(f.Substring(0, f.Length - Path.GetExtension(f).Length), type))
        .Where(a => a != null).ToArray();
    }

    public static AsyncOperation UnloadUnusedAssets()
    {
      return null;
    }

    private static Object LoadAsset(string path)
    {
      Object asset;
      if (Assets.TryGetValue(path, out asset)) return asset;
      var dir = Path.GetDirectoryName(Path.Combine(Engine.DataFolder, path));
      var name = Path.GetFileName(path);
      var file = Directory.Exists(dir)
        ? Directory.GetFiles(dir, name + ".*").FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name)
        : null;
      if (file == null) return null;
      if (Path.GetExtension(file) != ".json")
      {
        asset = new TextAsset { name = name, text = File.ReadAllText(file) };
        Assets[path] = asset;
        return asset;
      }
      var json = JObject.Parse(File.ReadAllText(file));
      var type = (string)json["type"];
      if (type == "GameObject")
      {
        var prefab = new PrefabReader();
        var root = prefab.Build(json, null);
        root.name = name;
        Assets[path] = root;
        prefab.FillFields();
        return root;
      }
      asset = (Object)Activator.CreateInstance(TypeIndex.Find(type), true);
      asset.name = name;
      Assets[path] = asset;
      var fields = json["fields"] as JObject;
      if (fields != null) Serialization.Fill(asset, fields, Resolve);
      return asset;
    }

    /// <summary>A reference to another asset by its Resources path.</summary>
    internal static Object Resolve(string path, Type type)
    {
      if (string.IsNullOrEmpty(path)) return null;
      var asset = Load(path, type);
      if (asset == null) Debug.LogWarning("Resources: no " + type.Name + " at " + path);
      return asset;
    }

    /// <summary>Builds a prefab template (outside the scene, no Awake), then fills its components' fields.</summary>
    private class PrefabReader
    {
      private readonly List<KeyValuePair<Component, JObject>> _fields = new List<KeyValuePair<Component, JObject>>();
      private GameObject _root;

      public GameObject Build(JObject node, Transform parent)
      {
        var go = new GameObject((string)node["name"] ?? "GameObject", true);
        if (_root == null) _root = go;
        if (parent != null) go.transform.SetParent(parent, false);
        if (node["layer"] != null)
          go.layer = node["layer"].Type == JTokenType.String ? LayerMask.NameToLayer((string)node["layer"]) : (int)node["layer"];
        if (node["tag"] != null) go.tag = (string)node["tag"];
        if (node["active"] != null && !(bool)node["active"]) go.SetActive(false);
        if (node["position"] != null) go.transform.localPosition = (Vector3)Serialization.FromJson(node["position"], typeof(Vector3), null);
        if (node["rotation"] != null) go.transform.localRotation = Quaternion.Euler((Vector3)Serialization.FromJson(node["rotation"], typeof(Vector3), null));
        if (node["scale"] != null) go.transform.localScale = (Vector3)Serialization.FromJson(node["scale"], typeof(Vector3), null);
        foreach (JObject c in (JArray)node["components"] ?? new JArray())
        {
          var type = TypeIndex.Find((string)c["type"]);
          var component = type == typeof(Transform) ? go.transform : go.GetComponent(type) ?? go.AddComponent(type);
          if (c["enabled"] != null) ((Behaviour)component).enabled = (bool)c["enabled"];
          var fields = c["fields"] as JObject;
          if (fields != null) _fields.Add(new KeyValuePair<Component, JObject>(component, fields));
        }
        foreach (JObject child in (JArray)node["children"] ?? new JArray()) Build(child, go.transform);
        return go;
      }

      public void FillFields()
      {
        foreach (var pair in _fields) Serialization.Fill(pair.Key, pair.Value, Resolve);
      }

      private Object Resolve(string path, Type type)
      {
        if (path == null || !path.StartsWith("./")) return Resources.Resolve(path, type);
        var t = path == "./" ? _root.transform : _root.transform.Find(path.Substring(2));
        if (t == null) throw new ArgumentException("No object at " + path + " in prefab " + _root.name);
        if (type == typeof(GameObject)) return t.gameObject;
        return t.GetComponent(type) ?? throw new ArgumentException("No " + type.Name + " at " + path + " in prefab " + _root.name);
      }
    }
  }
}
