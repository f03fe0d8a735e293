/*
 * Holds combat screen hint settings: timing and speed of hit hints, sprite names and arrow
 * textures for normal and flawless hits, and arrow and highlight colors per side and for Ki
 * strikes.
 */
using UnityEngine;

public class CombatSceneGUIProfile : ScriptableObject {
    public float HideShowHitRangeDuration = 0.5f;
    public float HitHintVelocity = 50.0f;
    public float MissHitHintDuration = 0.5f;
    public float CharacterKilledMessageLifetime = 0.000f;
    /// <summary>
    /// The sprite names default to empty strings rather than null.
    /// </summary>
    public string LeftNormalHitHintSprite = string.Empty;
    public string RightNormalHitHintSprite = string.Empty;
    public string LeftFlawlessHitHintSprite = string.Empty;
    public string RightFlawlessHitHintSprite = string.Empty;
    public Texture2D NormalArrowsTexture;
    public Texture2D FlawlessArrowsTexture;
    /// <summary>
    /// The three-argument Color constructor sets alpha to 1, so these default colors are fully
    /// opaque.
    /// </summary>
    public Color NormalLeftArrowsColor  = new Color(1f, 0.5f, 1f);
    public Color NormalRightArrowsColor = new Color(0f, 0f, 0.5f);
    public Color NormalLeftHighlightColor = new Color(1f, 0.5f, 1f);
    public Color NormalRightHighlightColor = new Color(0f, 0f, 0.5f);
    public Color KiStrikesHighlightColor = Color.red;
    public Color KiStrikesArrowsColor = Color.red;
        
}
