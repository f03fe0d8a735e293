/// <summary>
/// Winter chill timers, a time factor and an effect delay. CreateBuff attaches a WinterChillBuff
/// through the base helper, or returns null if its Init fails.
/// </summary>
public class WinterChillBuffProfile : BuffProfile
{
	public float SkillTimer = 3f;
	public float AnimationTimer = 1f;
	public float TimeFactor = 1f;
	public float StanceTimer = 0.5f;
	public float FxDelay = 0.2f;

	public override AbstractBuff CreateBuff(UnityEngine.GameObject gameObject, IBuffStarter buffStarter)
	{	
		return CreateBuff<WinterChillBuff>(gameObject, buffStarter);
	}
}
