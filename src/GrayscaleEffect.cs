using UnityEngine;

/// <summary>
/// Эффект градации чёрно-белого (сепии)
/// </summary>
public class GrayscaleEffect : MonoBehaviour
{
    /// <summary>
    /// Материал
    /// </summary>
    public Material Material;

    /// <summary>
    /// Initial value for where the gradience should start
    /// _GrayStart from argvent is in the color space,
    /// where 0.4 is middle grey, and not 0.5. That's why 0.5f is a bit smaller than that
    /// </summary>
    public float GrayStart = 0.5f;

    /// <summary>
    /// У порогового значения есть ширина, для плавности
    /// </summary>
    public float GrayStepWidth = 0.05f;

    /// <summary>
    /// Началу упрощяем чтобы сшивать сепию и чб
    /// </summary>
    public float GrayStepOffest = -0.1f;

    /// <summary>
    /// Первый кадр: проверка, что эффект даёт изображение, иначе он отключается
    /// </summary>
    private bool _firstRun = true;

    #region life cycle

    /// <summary>
    /// Создание
    /// </summary>
    private void Awake()
    {
        Instance = this;
        if (Material != null)
        {
            // Works on a copy so SetFloat calls never touch the shared material asset.
            Material = new Material(Material);
        }
    }


    /// <summary>
    /// Рендер
    /// </summary>
    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (Material == null)
        {
            Debug.LogError("mat == null");
            return;
        }
        // The copy from Awake is changed here every frame, so several instances never write into
        // one shared material asset.
        Material.SetTexture("_MainTex", source);
        // The shader threshold is GrayStart shifted by GrayStepOffest: with the defaults 0.5 +
        // -0.1 = 0.4.
        Material.SetFloat("_GrayStart", GrayStart + GrayStepOffest);
        Material.SetFloat("_GrayStepWidth", GrayStepWidth);
        Graphics.Blit(source, destination, Material);

        // Runs once: if four sample pixels of the result are identical, the filter is taken to
        // produce no image and the component disables itself for good.
        if (_firstRun)
        {
            _firstRun = false;
            var tmpTexture2D = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false);
            tmpTexture2D.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            tmpTexture2D.Apply();
            // Fixed sample coordinates assume a screen of at least 401 by 301 pixels; on a smaller
            // one GetPixel clamps and the test compares repeated edge pixels.
            Color pixel_1 = tmpTexture2D.GetPixel(100, 100);
            Color pixel_2 = tmpTexture2D.GetPixel(100, 200);
            Color pixel_3 = tmpTexture2D.GetPixel(400, 100);
            Color pixel_4 = tmpTexture2D.GetPixel(300, 300);
            if (pixel_1 == pixel_2 && pixel_2 == pixel_3 && pixel_3 == pixel_4)
            {
                enabled = false;
            }
        }
        
    }

    #endregion Life cycle

    #region instance

    public static GrayscaleEffect Instance;

    #endregion instance
}
