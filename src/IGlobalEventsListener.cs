/*
 * Declares three notifications with no parameters: new game, level restart and game over.
 */
using UnityEngine;

public interface IGlobalEventsListener
{
	void OnNewGame		();
	void OnLevelRestart	();
	void OnGameOver		();
}
