/*
 * Adds no settings of its own; CreateBuff attaches a FlamingStrikeBuff through the base helper.
 */
using UnityEngine;

public class FlamingStrikeBuffProfile : BuffProfile {

	public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter)
	{
		return CreateBuff<FlamingStrikeBuff>(gameObject, buffStarter);
	}
}
