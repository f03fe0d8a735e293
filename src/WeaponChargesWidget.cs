/*
 * Combat popup that shows the latest executed buff's icon, or else the current weapon's icon with
 * its remaining charges. The widget is kept centered between the two hit zones. A static reference
 * keeps one widget: a new one replaces the old unless the new has no buff and the old has one. It
 * destroys itself when the character is missing or at zero health, the level ends, or nothing is
 * left to show, and it stays hidden in boss fights.
 */
using System.Linq;
using UnityEngine;

public class WeaponChargesWidget : MonoBehaviour
{
    public UILabel Label;
    public GameObject Icon;
    public GameObject TextBackground;

	public bool IsAnimationDone;
	
    private Transform _leftHitZone;
    private Transform _rightHitZone;

    private Animator _animator;
    private AbstractBuff _buff;
    private UI2DSprite _iconSprite;

    private static WeaponChargesWidget _instance;

    void Awake()
    {
        _animator = GetComponent<Animator>();
        if (Global.Instance.IsBossFight)
        {
            CombatSceneGuiMap.Instance.HideObject(gameObject);
            _animator.enabled = false;
        }
    }

    void Start()
    {
        var character = Global.Instance.Character;
        var weapon = character.CurrentWeapon ?? character.BackWeapon;

        // The last executed buff counts only if its profile has a popup icon.
        _buff = AbstractBuff.ExecutedBuffs.LastOrDefault();
        _iconSprite = Icon.GetComponent<UI2DSprite>();
        
        if (_buff != null && _buff.BaseProfile.CombatPopupIcon == null)
            _buff = null;

        if (_instance != null)
        {
            // For example, an old buff popup survives a new widget without a buff, and the
            // newcomer destroys itself.
            if (_buff != null || _instance._buff == null)
            {
                NGUITools.Destroy(_instance.gameObject);
            }else
            {
                NGUITools.Destroy(gameObject);
                return;
            }
        }
        
        _instance = this;

        _leftHitZone = CombatSceneGuiMap.Instance.LeftHitZone.transform;
        _rightHitZone = CombatSceneGuiMap.Instance.RightHitZone.transform;

        if (_buff != null && _buff.BaseProfile.CombatPopupIcon != null)
        {
            _iconSprite.sprite2D = _buff.BaseProfile.CombatPopupIcon;
        }else if (weapon != null && weapon.Profile.WeaponChargesSprite != null)
        {
            _iconSprite.sprite2D = weapon.Profile.WeaponChargesSprite;
        }
    }

    void LateUpdate()
    {
        if(Global.Instance.Character == null || Global.Instance.Character.Health == 0 || Global.Instance.IsLevelComplete || Global.Instance.IsGameOver)
        {
			Destroy(gameObject);
			return;
		}

		if (IsAnimationDone) 
        {
			_animator.enabled = false;
		}

        if (Global.Instance.IsBossFight)
        {
            // A very high speed runs the animation to its end almost at once while the widget is
            // hidden.
            _animator.speed = 9999;
            CombatSceneGuiMap.Instance.HideObject(gameObject);
            return;
        }

        var character = Global.Instance.Character;

        if (character == null)
            return;

        var weapon = character.CurrentWeapon ?? character.BackWeapon;
        

        if (_buff != null && _buff.BaseProfile.CombatPopupIcon != null)
        {
            _iconSprite.sprite2D = _buff.BaseProfile.CombatPopupIcon;
            NGUITools.SetActive(TextBackground, false);
        }else if (weapon != null && weapon.Profile.WeaponChargesSprite != null)
        {
            _iconSprite.sprite2D = weapon.Profile.WeaponChargesSprite;
            // Shows UsingTime for timed weapons, otherwise HitCount; the "##" format prints
            // nothing for 0.
            Label.text = (weapon.UseTimer ? weapon.UsingTime : weapon.HitCount).ToString("##");
            // The text background is shown only when neither WeaponMode nor DefenderMode has an
            // instance.
            NGUITools.SetActive(TextBackground, WeaponMode.Instance == null && DefenderMode.Instance == null);
        }else
        {
            Destroy(gameObject);
            return;
        }
            

        // Centers the widget at the midpoint of the left and right hit zones.
        transform.localPosition = (_leftHitZone.localPosition + _rightHitZone.localPosition) / 2;
    }
}
