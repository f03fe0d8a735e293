/*
 * A tweener whose update changes nothing, so only the base tweener timing runs.
 */
using UnityEngine;

public class EmptyTweener : UITweener
{
	protected override void OnUpdate(float factor, bool isFinished) { }
}
