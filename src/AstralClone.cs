/*
 * Drives a short-lived clone that shows one animation pose and destroys itself after its Lifetime
 * runs out on the main character's clock. The Animator is cached in Awake, so SetAnimation works
 * any time after that.
 */
using UnityEngine;

public class AstralClone : MonoBehaviour
{
    /// <summary>
    /// Counted down in the character's DeltaTime units. A value of zero means the clone is never
    /// destroyed by this component.
    /// </summary>
    public float Lifetime;
    private Animator _unitAnimator;
    /// <summary>
    /// Parameter names are hashed once per instance so each SetInteger call avoids a string lookup.
    /// </summary>
    private readonly int _mainAnimationStateNameHash = Animator.StringToHash("MainState");
    private readonly int _stateTypeNameHash = Animator.StringToHash("StateType");

    private void Awake()
    {
        _unitAnimator = GetComponentInChildren<Animator>();
    }

    private void Start()
    {
        // Runs in Start, after Awake has cached the Animator, so the motion effect gets the
        // animator's own child object.
        MotionEffectController.Instance.StartMotionEffect(_unitAnimator.gameObject);
    }

    /// <summary>
    /// Writes the state enum as its integer value into the Animator's two integer parameters.
    /// </summary>
    public void SetAnimation(Unit.MainAnimationState mainState, int type)
    {
        var mainStateId = (int)mainState;

        _unitAnimator.SetInteger(_mainAnimationStateNameHash, mainStateId);
        _unitAnimator.SetInteger(_stateTypeNameHash, type);
    }

    private void Update ()
    {
        var character = Global.Instance.Character;

        // Without a character there is no clock to count against, so the clone stays as it is.
        if (character == null)
        {
            return;
        }

        if (Lifetime == 0)
        {
            return;
        }

        // Lifetime 0.5 with DeltaTime 0.2 goes 0.3, 0.1, -0.1, and the clone is destroyed on the
        // third frame.
        Lifetime -= Global.Instance.Character.DeltaTime;

        if (Lifetime < 0)
        {
            Destroy(gameObject);
            return;
        }

    }
}
