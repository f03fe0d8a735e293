/*
 * Wraps a skill icon sprite: Percent sets its fill amount, and MakeSplash adds a splash child that
 * copies the icon's sprite name and is destroyed after five seconds.
 */
using UnityEngine;

public class SkillGUI
{
    private readonly UISprite _sprite;

    public SkillGUI(UISprite sprite)
    {
        _sprite = sprite;
    }

    public float Percent
    {
        set
        {
            if (_sprite != null)
                _sprite.fillAmount = value;
        }
    }

    public void MakeSplash()
    {
        var splash = NGUITools.AddChild(_sprite.gameObject, CombatSceneGuiMap.Instance.SkillSplashPrefab);
        splash.GetComponent<UISprite>().spriteName = _sprite.spriteName;
        UnityEngine.Object.Destroy(splash, 5f);
    }
}
