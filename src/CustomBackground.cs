/*
 * Tiles a background prefab sideways so it always covers the combat camera's view. It also moves
 * the tiles with the camera at a parallax rate. All instances share one static linked list,
 * ordered left to right. The first instance to start registers itself and measures the visible
 * width at its depth. After that, OnCameraMoved shifts every tile and clones tiles at each end
 * until the view is covered. It also destroys tiles that have moved fully outside the padded view.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CustomBackground : MonoBehaviour
{
    public string PrefabFilePath;
    public float ShiftScale;
    public float Width = 100f;

    /// <summary>
    /// Shared by all instances. Clones are inserted at the ends, so list order matches x position.
    /// </summary>
    private static readonly LinkedList<CustomBackground> CustomBackgrounds = new LinkedList<CustomBackground>();
    private static float _layerWidth;

    public LevelBackgroundProfile.CustomBackgroundInfo CreateInfo()
    {
        // Returns null when no CombatCamera exists; otherwise CameraDistance is the offset from
        // the camera to this object.
        CombatCamera camera = FindObjectOfType<CombatCamera>();
        if (camera == null)
            return null;
        return new LevelBackgroundProfile.CustomBackgroundInfo
        {
            Scale = transform.localScale, 
            ShiftScale = ShiftScale, 
            CameraDistance = transform.position - camera.transform.position
        };
    }

    void Start()
    {
        // Only the first instance registers. Clones made by OnCameraMoved also run Start but
        // return here, because the list is already filled.
        if (CustomBackgrounds.Any())
            return;
        var camera = CombatCamera.Instance;
        if (camera == null || camera.CameraProfile == null)
            return;
        CustomBackgrounds.AddLast(this);
        // The visible width is measured at the distance along z between this layer and the camera.
        _layerWidth = CombatCamera.Instance.GetScreenWidth(Mathf.Abs(transform.position.z - camera.transform.position.z));
        OnCameraMoved(0);
    }

    void OnDestroy()
    {
        CustomBackgrounds.Remove(this);
    }

    public static void OnCameraMoved(float delta)
    {
        if (CombatCamera.Instance == null)
            return;
        foreach (var background in CustomBackgrounds)
            background.transform.position += new Vector3(delta * background.ShiftScale, 0, 0);

        // Both borders are padded by 1 unit beyond half the visible width.
        var leftBorder = CombatCamera.Instance.transform.position.x - _layerWidth / 2 - 1;
        var rightBorder = CombatCamera.Instance.transform.position.x + _layerWidth / 2 + 1;

        var node = CustomBackgrounds.First;
        while (node != null)
        {
            var background = node.Value;
            if (node == CustomBackgrounds.First)
            {
                // While the first tile's left edge is inside the left border, a copy is placed one
                // Width to its left and checked again. Example: Width 100, tile at x = 0, border
                // -60: edge -50 > -60, so a clone goes to x = -100.
                if (background.transform.position.x - background.Width/2 > leftBorder)
                {
                    var instantiateObject = (GameObject)Instantiate(background.gameObject, background.transform.position - new Vector3(background.Width, 0, 0), Quaternion.identity);
                    instantiateObject.transform.localScale = background.transform.localScale;
                    var instance = instantiateObject.GetComponent<CustomBackground>();
                    CustomBackgrounds.AddFirst(instance);
                    node = CustomBackgrounds.First;
                    continue;
                }
            }
            // A tile whose right edge has passed the left border is destroyed. The node to remove
            // is saved and the walk moves on before the removal, so it can continue.
            if (background.transform.position.x + background.Width / 2 < leftBorder)
            {
                Destroy(background.gameObject);

                var deleteNode = node;
                node = node.Next;
                CustomBackgrounds.Remove(deleteNode);
            }
            else
                node = node.Next;
        }

        node = CustomBackgrounds.Last;
        while (node != null)
        {
            var background = node.Value;
            if (node == CustomBackgrounds.Last)
            {
                // This mirrors the left pass: copies are added to the right of the last tile, and
                // tiles fully past the right border are removed while walking backward.
                if (background.transform.position.x + background.Width/2 < rightBorder)
                {
                    var instantiateObject = (GameObject)Instantiate(background.gameObject, background.transform.position + new Vector3(background.Width, 0, 0), Quaternion.identity);
                    instantiateObject.transform.localScale = background.transform.localScale;
                    var instance = instantiateObject.GetComponent<CustomBackground>();
                    CustomBackgrounds.AddLast(instance);
                    node = CustomBackgrounds.Last;
                    continue;
                }
            }
            if (background.transform.position.x - background.Width / 2 > rightBorder)
            {
                Destroy(background.gameObject);

                var deleteNode = node;
                node = node.Previous;
                CustomBackgrounds.Remove(deleteNode);
            }
            else
                node = node.Previous;
        }
    }
}
