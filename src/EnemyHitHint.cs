/*
 * A screen-space GUI marker that follows a scene object and shows how many hits it has left. Init
 * caches the widgets and registers the marker with its object. Start builds one left or right hint
 * sprite per remaining action of an Enemy, or a single hint for any other object. Update keeps the
 * marker above the object and highlights the last hint while the character is in hit range.
 * OnEnemyInteract pops the last hint with an animation, and kill or destroy notifications for the
 * object play the death tweens and remove the marker.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EnemyHitHint : MonoBehaviour, IInteractiveObjectListener
{
    public float PosY;
    public UITweener OuterTweener;
    public UITweener HitTweener;
    public UITweener[] DeathTweeners;
    public int HintWidthAdd = 18;
    public int MainSpriteHeightAdd = 8;

    #region Fields

    private ISceneObject _parent;
    private UIGrid _hintGrid;
    private UILabel _hitCount;
    private Camera _camera;
    private UISprite _mainSprite;
    private UIWidget _innerWidget;
    private UIWidget _outerWidget;
    private GameObject _leftHitHintPrefab;
    private GameObject _rightHitHintPrefab;
    private GameObject _gridContainer;
    /// <summary>
    /// Hints are kept in removal order: the last element is the hint for the next action.
    /// </summary>
    private readonly List<UISprite> _hitHints;

    /// <summary>
    /// Set once by CallDestroy; it stops position updates and repeated destruction.
    /// </summary>
    private bool isBeingDestroyed;

    #endregion

    #region Init

    public EnemyHitHint()
    {
        _hitHints = new List<UISprite>();
    }

    void Awake()
    {
        InteractiveObjectListener.AddInteractiveObjectListener(this);
    }

    void Start()
    {
        UpdatePosition();
        ResetHitHints();
    }

    void OnDestroy()
    {
        CombatSceneGuiMap.Instance.RemoveFromHiden(gameObject);
        InteractiveObjectListener.RemoveInteractiveObjectListener(this);
    }

    #endregion

    void Update()
    {
        UpdatePosition();
    }

    #region IInterctiveObject Methods
    
    public void Init(ISceneObject parent, Camera worldCamera, GameObject leftHitPrefab, GameObject rightHitPrefab)
    {
        _outerWidget = transform.GetComponent<UIWidget>();
        _innerWidget = transform.FindChild("Widget").GetComponent<UIWidget>();
        _camera = worldCamera;

        _leftHitHintPrefab = leftHitPrefab;
        _rightHitHintPrefab = rightHitPrefab;
        _gridContainer = _innerWidget.transform.FindChild("GridContainer").gameObject;

        // Each missing piece ends Init early, and SetEnemyHitHints is reached only after the
        // parent, grid and label are found.
        if (parent == null)
        {
            return;
        }

        _parent = parent;

        var gridTr = _gridContainer.transform.Find("Grid");
        if (gridTr == null)
        {
            return;
        }

        _hintGrid = gridTr.GetComponent<UIGrid>();
        if (_hintGrid == null)
        {
            return;
        }

        var labelTr = _innerWidget.transform.FindChild("Label");

        if (labelTr == null)
        {
            return;
        }

        _hitCount = labelTr.GetComponent<UILabel>();
        if (_hitCount == null)
        {
            return;
        }

        var tr = _innerWidget.transform.FindChild("Sprite");
        _mainSprite = tr.GetComponent<UISprite>();

        // Children already under the grid are removed, so only the hints that ResetHitHints builds
        // remain.
        var childs = _hintGrid.GetChildList();
        for (var index = 0; index < childs.Count; ++index)
        {
            NGUITools.Destroy(childs[index].gameObject);
        }

        _parent.SetEnemyHitHints(this);
    }

    public void ResetHitHints()
    {
        var childs = _hintGrid.GetChildList();
        for (var index = 0; index < childs.Count; ++index)
        {
            NGUITools.Destroy(childs[index].gameObject);
        }

        // Bosses get only a label, other enemies get one hint per remaining action, and any
        // non-enemy object gets a single hint.
        var enemy = _parent as Enemy;
        if (enemy != null)
        {
            if (enemy.IsBoss)
            {
                InitBossHints();
            }
            else
            {
                InitMobHints();
            }
        }
        else
        {
            InitProjectileHints();
        }

        UpdateHeight();
    }

    private void InitMobHints()
    {
        var enemy = _parent as Enemy;
        if (enemy == null ||
            _leftHitHintPrefab == null || _rightHitHintPrefab == null)
        {
            return;
        }

        _hitHints.Clear();
        var curOrientation = Global.Instance.Character.GetOrientationTo(_parent);
        var actions = enemy.Actions;
        // The loop starts at the enemy's current action, so actions already done get no hint.
        for(var idx = enemy.CurrentActionIdx; idx < enemy.Actions.Count; ++idx)
        {
            var hintObject = NGUITools.AddChild(_hintGrid.gameObject,
                curOrientation == UnitBase.Side.Left ? _leftHitHintPrefab : _rightHitHintPrefab);

            var sprite = hintObject.GetComponent<UISprite>();
            sprite.depth = (int)(_hitCount.depth);

            // The flip is applied after this action's hint is added, so the flip action keeps the
            // old side and only later hints use the inverted one. Example: hit, flip, hit seen
            // from Left create the hints Left, Left, Right.
            if (enemy.Actions[idx] is EnemyActionFlip)
            {
                curOrientation = Unit.InvertSide(curOrientation);
            }

            _hitHints.Add(sprite);
        }

        // Here the label shows the total action count; OnEnemyInteract later replaces it with
        // AvaliableActionsCount.
        _hitCount.text = actions.Count.ToString();
        _hintGrid.Reposition();

        // Reversing the list puts the hint for the current action last, where UpdatePosition
        // highlights it and OnEnemyInteract removes it.
        _hitHints.Reverse();
        UpdateWidth();
        UpdateHeight();
    }

    private void InitProjectileHints()
    {
        if (_leftHitHintPrefab == null || _rightHitHintPrefab == null)
        {
            return;
        }

        var curOrientation = Global.Instance.Character.GetOrientationTo(_parent);
        var hintObject = NGUITools.AddChild(_hintGrid.gameObject,
            curOrientation == UnitBase.Side.Left
                ? _leftHitHintPrefab
                : _rightHitHintPrefab);

        _hitCount.text = "1";
        _hintGrid.Reposition();

        _hitHints.Clear();
        _hitHints.Add(hintObject.GetComponent<UISprite>());

        UpdateHeight();
    }

    private void InitBossHints()
    {
        _hitCount.text = "B";
    }

    public void UpdatePosition()
    {
        if (isBeingDestroyed || _parent == null || _parent.IsDestroyed)
        {
            return;
        }

        var worldPos = _parent.Pos;
        // The x is the object's screen x measured from the screen centre, times the GUI scale,
        // minus half the widget width to centre it. Example: screen width 1920, screen x 1200,
        // scale 0.5 and width 100 give 0.5 * 240 - 50 = 70.
        var screenPos = _camera.WorldToScreenPoint(worldPos);
        var scale = CombatSceneGuiMap.Instance.Scale;

        var width = _outerWidget.width;
        var height = _outerWidget.height;

        _outerWidget.SetRect(
            scale * (screenPos.x - Screen.width / 2f) - width / 2f,
            scale * PosY,
            width,
            height);

        // SetRect places the widget; the local y is then forced back to PosY, so only x follows
        // the object.
        _outerWidget.transform.localPosition = new Vector3(_outerWidget.transform.localPosition.x,
            PosY, _outerWidget.transform.localPosition.z);

        var character = Global.Instance.Character;
        // This is the horizontal gap from the character to the object's edge. Example: the
        // character at x 0 and an object at 5 with radius 1 give 4, which is in range if
        // GetFullHitRange for the facing side is at least 4.
        var dist = Mathf.Abs(character.Pos.x - _parent.Pos.x) - _parent.ColliderRadius;
        var isHitted = dist <= character.GetFullHitRange(character.Orientation);
        var isFlawless = character.IsObjectInFlawlessZone(_parent);

        if (_hitHints.Count != 0)
        {
            var profile = Global.Instance.CombatSceneGuiProfile;
            var lastSprite = _hitHints[_hitHints.Count - 1];
            // The side is read back from the current sprite name, so swapping between normal and
            // flawless variants keeps left hints left and right hints right.
            var isLeft = lastSprite.spriteName == profile.LeftFlawlessHitHintSprite 
                || lastSprite.spriteName == profile.LeftNormalHitHintSprite;

            if (isHitted)
            {
                OuterTweener.PlayForward();
                lastSprite.spriteName = isLeft ? profile.LeftFlawlessHitHintSprite : profile.RightFlawlessHitHintSprite;
            }
            else
            {
                _outerWidget.transform.localScale = Vector3.one;
                lastSprite.spriteName = isLeft ? profile.LeftNormalHitHintSprite : profile.RightNormalHitHintSprite;
            }
        }
    }

    public void CallDestroy()
    {
        // The flag makes repeated kill and destroy notifications run the death tweens only once.
        if (isBeingDestroyed || gameObject == null)
        {
            return;
        }

        isBeingDestroyed = true;

        foreach (var tw in DeathTweeners)
        {
            tw.PlayForward();
        }

        Destroy(gameObject, 1f);
    }

    #endregion

    #region IInteractiveObject Listener

    public void OnInteractiveObjectKilled(IInteractiveObject interactiveObject)
    {
        if (interactiveObject == _parent)
        {
            CallDestroy();
        }					
    }

	public void OnInteractiveObjectDestoyed(IInteractiveObject interactiveObject)
	{
		if (interactiveObject == _parent)
		{
			CallDestroy();
		}
	}
		
	/// <summary>
	/// Unlike the kill and destroy handlers, this handler does not compare the object with the
	/// parent.
	/// </summary>
	public void OnInteractiveObjectHurt(IInteractiveObject interactiveObject)
	{
		HitTweener.PlayForward ();
	}

    public void OnInteractiveObjectStarted(IInteractiveObject interactiveObject)
    {
    }

    #endregion

    public void OnEnemyInteract()
    {
        var enemy = _parent as Enemy;
        if (enemy == null || enemy.IsBoss)
        {
            return;
        }

        var actionsCount = enemy.AvaliableActionsCount;        

        // With no actions left, the marker unregisters from the enemy before destroying itself.
        if (actionsCount == 0)
        {
            _parent.SetEnemyHitHints(null);
            CallDestroy();
            return;
        }

        if (_hintGrid == null)
        {
            return;
        }

        if (!_hitHints.Any())
        {
            return;
        }

        // The sprite is handed to the coroutine before RemoveAt, so it animates out while the list
        // already ends at the next hint.
        StartCoroutine(DestroyHitHint(_hitHints[_hitHints.Count - 1]));
        _hitHints.RemoveAt(_hitHints.Count - 1);

        _hitCount.text = actionsCount.ToString();
        _hintGrid.Reposition();
        UpdateHeight();
    }

    IEnumerator DestroyHitHint(UISprite sprite)
    {
        var profile = Global.Instance.CombatSceneGuiProfile;
        var isLeft = sprite.spriteName == profile.LeftFlawlessHitHintSprite
            || sprite.spriteName == profile.LeftNormalHitHintSprite;
        sprite.spriteName = isLeft ? profile.LeftFlawlessHitHintSprite : profile.RightFlawlessHitHintSprite;
        var obj = sprite.gameObject;
        // Moving the sprite out of the grid keeps Reposition from laying it out while it animates;
        // each position tween starts where the sprite is and keeps its current local y.
        obj.transform.parent = _gridContainer.transform;
        var tweeners = obj.GetComponents<UITweener>();
        foreach (var tweener in tweeners)
        {
            var posTweener = tweener as TweenPosition;
            if (posTweener != null)
            {
                posTweener.SetStartToCurrentValue();
                posTweener.to.y = obj.transform.localPosition.y;
            }

            tweener.PlayForward();
        }

        yield return new WaitForSeconds(1f);
        NGUITools.Destroy(obj);
        _hintGrid.Reposition();
    }

    private void UpdateHeight()
    {
        // The height covers the grid's offset in the container plus one cell per grid child, in
        // the sprite's unscaled units. Example: container y -20, three children, cellHeight 30,
        // scale 1 and MainSpriteHeightAdd 8 give 20 + 90 = 110, then 118.
        var containerSize = -_gridContainer.transform.localPosition.y + _hintGrid.GetChildList().Count * _hintGrid.cellHeight;
        _mainSprite.height = (int)(containerSize / _mainSprite.transform.localScale.y) + MainSpriteHeightAdd;
    }

    private void UpdateWidth()
    {
        // Converts the object's collider diameter from world units to GUI pixels. Example: radius
        // 1, manualWidth 1280 and SceneWidth 20 give 128, so the main sprite gets 128 over its x
        // scale and each hint gets 128 + HintWidthAdd.
        var hintSize = 2f * _parent.ColliderRadius * CombatSceneGuiMap.Instance.NearRoot.manualWidth / CombatCamera.Instance.SceneWidth;
        _mainSprite.width = (int)(hintSize / _mainSprite.transform.localScale.x);

        foreach (var sprite in _hitHints)
        {
            var wg = sprite.GetComponent<UIWidget>();
            if (wg == null)
            {
                continue;
            }

            wg.width = (int)hintSize + HintWidthAdd;
        }
    }
}
