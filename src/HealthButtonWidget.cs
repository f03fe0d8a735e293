/*
 * Holds the sprite, label, container, analytics and button references of one shop entry, which
 * HealthShopDialog clones and fills for each pack.
 */
using UnityEngine;

public class HealthButtonWidget : MonoBehaviour
{
    public UISprite BackgroundSprite;
    public UISprite ImageSprite;

    public GameObject PriceContainer;
    public GameObject TimeContainer;
    public GameObject LifeCountContainer;

    public UILabel PriceLabel;
    public UILabel TimeLabel;
    public UILabel LifeCountLabel;

    public UILabel Text;
    public UILocalize TextLocalize;

    public ButtonAnalytics Analytics;
    public UIButton ClickButton;
}
