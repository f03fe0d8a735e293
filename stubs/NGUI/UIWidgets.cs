// Stand-in for NGUI: the widgets, which keep their state in serialized fields and draw nothing.
using System;
using UnityEngine;

public class UIRect : MonoBehaviour
{
  [Serializable]
  public class AnchorPoint
  {
    public int absolute;
  }

  /// <summary>Kept as set: no anchor layout is run here.</summary>
  public AnchorPoint rightAnchor = new AnchorPoint();
}

public class UIWidget : UIRect
{
  public Color color = Color.white;
  public int width = 100;
  public int height = 100;
  public int minWidth = 2;
  public int depth;

  public float alpha
  {
    get { return color.a; }
    set { color.a = value; }
  }

  /// <summary>Places the widget, centred, on the rect (x, y from the bottom-left corner) in its parent's units.</summary>
  public void SetRect(float x, float y, float w, float h)
  {
    width = Mathf.RoundToInt(w);
    height = Mathf.RoundToInt(h);
    transform.localPosition = new Vector3(x + w / 2f, y + h / 2f, transform.localPosition.z);
  }

  /// <summary>No anchor layout is run here: the widget keeps its size and place.</summary>
  public void SetAnchor(GameObject go)
  {
  }

  public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
  {
  }

  /// <summary>A widget here has no panel or draw call to find again.</summary>
  public void ParentHasChanged()
  {
  }
}

public class UILabel : UIWidget
{
  public string text = "";
}

public class UIBasicSprite : UIWidget
{
  public float fillAmount = 1f;
}

public class UISprite : UIBasicSprite
{
  public UIAtlas atlas;
  public string spriteName;
}

public class UI2DSprite : UIBasicSprite
{
  public Sprite sprite2D;
  public Material material;
}

public class UITexture : UIBasicSprite
{
  public Texture mainTexture;
  public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}

public class UIProgressBar : MonoBehaviour
{
  [SerializeField]
  private float _value = 1f;

  public float value
  {
    get { return _value; }
    set { _value = Mathf.Clamp01(value); }
  }
}

public class UIAtlas : MonoBehaviour
{
}

public class UIFont : MonoBehaviour
{
  public UIFont replacement;
}

public static class UIDrawCall
{
  /// <summary>The tint that the game sets on every UI draw call.</summary>
  public static Color TintColor = Color.white;
}
