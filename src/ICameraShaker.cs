/*
 * Declares a camera shaker that is set up from a CameraShakerBaseProfile and halted by Stop.
 */
using UnityEngine;

public interface ICameraShaker
{
	void Init(CameraShakerBaseProfile profile);
	void Stop();
}
