using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A level's background on the combat camera: one screen-wide Billboard per layer, hung under the
/// camera rig, and the custom backgrounds. Fades, the scene mode and the custom lumination and
/// shade are passed on to the layers.
/// </summary>
public class LevelBackground : MonoBehaviour
{
    [Serializable]
    public class LayerMesh
    {
        public LevelBackgroundProfile.Layer.LayerType Type;
        public float ShiftScale;
        public float Width;
        public LevelBackgroundProfile.SceneModeProperties[] ModeProperties;
    }

    private readonly List<Billboard> _billboards = new List<Billboard>();

    private CommonMaterialPropertiesMap.SceneTypeMap.SceneMode _sceneMode;
    public CommonMaterialPropertiesMap.SceneTypeMap.SceneMode SceneMode
    {
        get { return _sceneMode; }
        set
        {
            _sceneMode = value;
            _billboards.ForEach(billboard => billboard.SceneMode = value);
        }
    }

    /// <summary>
    /// Each layer is a quad Depth in front of the camera that fills the view's width and the
    /// Bottom..Top part of its height.
    /// </summary>
    public void CreateLayers(List<LevelBackgroundProfile.Layer> layers, GameObject root)
    {
        var camera = GetComponent<Camera>();
        foreach (var layer in layers)
        {
            float height = 2 * layer.Depth * Mathf.Tan(camera.fieldOfView * .5f * Mathf.Deg2Rad);
            float width = height * camera.aspect;
            float bottom = (layer.Bottom - .5f) * height;
            float top = (layer.Top - .5f) * height;

            var layerObject = new GameObject("BackgroundLayer" + _billboards.Count);
            layerObject.transform.parent = root.transform;
            layerObject.transform.localPosition = new Vector3(0, 0, layer.Depth);
            layerObject.transform.localRotation = Quaternion.identity;
            layerObject.AddComponent<MeshFilter>().mesh = new Mesh
            {
                vertices = new[] { new Vector3(-width / 2, bottom, 0), new Vector3(-width / 2, top, 0), new Vector3(width / 2, top, 0), new Vector3(width / 2, bottom, 0) },
                uv = new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) },
                triangles = new[] { 0, 1, 2, 0, 2, 3 }
            };

            // The properties of the background shader that the fades and scene modes set.
            var material = new Material(Shader.Find("KT/BackgroundLayerShader")) { mainTexture = layer.Image };
            material.SetTexture("_AlphaMask", layer.AlphaMask);
            material.SetTexture("_BlinkTex", layer.BlinkTexture);
            material.SetFloat("_Fade", 1f);
            material.SetColor("_FillColor", Color.black);
            material.SetFloat("_FillColorPower", 0f);
            material.SetColor("_ShadeColor", Color.black);
            material.SetFloat("_ShadePower", 0f);
            material.SetFloat("_Lumination", 0f);
            material.SetFloat("_Contrast", 1f);
            layerObject.AddComponent<MeshRenderer>().material = material;

            var billboard = layerObject.AddComponent<Billboard>();
            billboard.CreatedOnPlay = true;
            billboard.LayerMesh = new LayerMesh { Type = layer.Type, ShiftScale = layer.ShiftScale, Width = width, ModeProperties = layer.ModeProperties };
            billboard.SceneMode = SceneMode;
            billboard.UpdateSceneMode();
            _billboards.Add(billboard);
        }
    }

    /// <summary>
    /// Each custom background is placed at its distance from the camera rig; its tiles then move
    /// and multiply themselves (CustomBackground.OnCameraMoved).
    /// </summary>
    public void CreateCustomBacgrounds(List<LevelBackgroundProfile.CustomBackgroundInfo> backgrounds, GameObject root)
    {
        foreach (var info in backgrounds)
        {
            var prefab = Resources.Load<GameObject>(info.BackgroundObjectPath);
            var background = (GameObject)Instantiate(prefab, root.transform.position + info.CameraDistance, Quaternion.identity);
            background.transform.localScale = info.Scale;
            background.GetComponent<CustomBackground>().ShiftScale = info.ShiftScale;
        }
    }

    /// <summary>
    /// The layers move with the rig; their image scrolls by ShiftScale of the camera's move, one
    /// image per layer width (0 keeps it still on the screen).
    /// </summary>
    public void OnCameraMoved(float dx)
    {
        foreach (var billboard in _billboards)
            billboard.renderer.material.mainTextureOffset += new Vector2(dx * billboard.LayerMesh.ShiftScale / billboard.LayerMesh.Width, 0);
        CustomBackground.OnCameraMoved(dx);
    }

    public void FadeIn(float from, float to, float duration, LevelBackgroundProfile.Layer.LayerType layerType)
    {
        foreach (var billboard in _billboards)
            if (billboard.LayerMesh.Type == layerType)
                billboard.FadeIn(from, to, duration);
    }

    public void FadeOut(float duration, LevelBackgroundProfile.Layer.LayerType layerType)
    {
        foreach (var billboard in _billboards)
            if (billboard.LayerMesh.Type == layerType)
                billboard.FadeOut(duration);
    }

    public void SetCustomLumination(float lumination, float duration)
    {
        _billboards.ForEach(billboard => billboard.SetCustomLumination(lumination, duration));
    }

    public void ResetCustomLumination()
    {
        _billboards.ForEach(billboard => billboard.ResetCustomLumination());
    }

    public void SetCustomShading(Color shadeColor, float duration)
    {
        _billboards.ForEach(billboard => billboard.SetCustomShading(shadeColor, duration));
    }

    public void ResetCustomShade()
    {
        _billboards.ForEach(billboard => billboard.ResetCustomShade());
    }
}
