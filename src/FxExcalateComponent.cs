using UnityEngine;

/// <summary>
/// Кидается на юнита, чтобы с ним связвалась возможность специальных эффектов при серодке хитов за маленький промежуток времени
/// </summary>
public class FxExcalateComponent : MonoBehaviour
{
    /// <summary>
    /// Конфиг с настройками эксалации 
    /// </summary>
    public FxExcalateProfile FxExcalateConfig;

    /// <summary>
    /// Замер времени эксалации (ака запас прочности)
    /// </summary>
    public float ExcalateTimer;

    /// <summary>
    /// Текущее кол-вот хитов
    /// </summary>
    public int Hits { get; private set; }

    public enum ExcalationType
    {
        None,
        Trail,
        Impact,
        Ripple
    }

    /// <summary>
    /// Индекс под сетку эффектов для кровровых следов
    /// </summary>
    public int HitsToExclalateTrailIndex
    {
        get
        {
            // A step of zero in the config means no escalation and avoids division by zero.
            if (FxExcalateConfig == null || FxExcalateConfig.HitsToExclalateTrail == 0)
                return 0;
            // Integer division: with a step of 3, hits 0 to 2 give index 0 and hits 3 to 5 give
            // index 1.
            return Hits / FxExcalateConfig.HitsToExclalateTrail;
        }
    }

    /// <summary>
    /// Индекс под сетку эффектов для короткого попадания
    /// </summary>
    public int HitsToExcalateImpactIndex
    {
        get
        {
            if (FxExcalateConfig == null || FxExcalateConfig.HitsToExcalateImpact == 0)
                return 0;
            return Hits / FxExcalateConfig.HitsToExcalateImpact;
        }
    }

    /// <summary>
    /// Индекс под сетку эффектов для тяжелой раны
    /// </summary>
    public int HitsToExcalateRippleIndex
    {
        get
        {
            if (FxExcalateConfig == null || FxExcalateConfig.HitsToExcalateRipple == 0)
                return 0;
            return Hits / FxExcalateConfig.HitsToExcalateRipple;
        }
    }

    public int GetExclalationIndex(ExcalationType excalationType)
    {
        switch (excalationType)
        {
            case ExcalationType.Impact:
                return HitsToExcalateImpactIndex;
            case ExcalationType.Ripple:
                return HitsToExcalateRippleIndex;
            case ExcalationType.Trail:
                return HitsToExclalateTrailIndex;
        }
        return 0;
    }

    private void Start()
    {
        MainCharacter mc = GetComponent<MainCharacter>();
        if (mc == null) return;
        FxExcalateConfig = mc.Profile.FxExcalateConfig;
    }

    private void Update()
    {
        // Paused time does not use up the escalation window.
        if (Global.Instance.GamePause) return;

        if (ExcalateTimer <= 0)
            return;

        ExcalateTimer -= TimeWarpContoller.Instance.CharacterDeltaTime;
        if (ExcalateTimer <= 0)
        {
            Reset();
        }
    }

    /// <summary>
    /// Event-метод, вызывается когда мы чего-то ударили 
    /// </summary>
    public void OnInteractiveObjectHurt(IInteractiveObject interactiveObject)
    {
        if (FxExcalateConfig == null)
            return;
        // Each hit adds time, so a fast series of hits keeps the counter alive longer; Update
        // clears the hits once the stored time runs out.
        ExcalateTimer += FxExcalateConfig.TimeToExcalate;
        Hits++;
    }

    /// <summary>
    /// Сброс эффектов
    /// </summary>
    public void Reset()
    {
        Hits = 0;
        ExcalateTimer = 0f;
    }
}
