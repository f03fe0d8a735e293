/*
 * Declares DoAction, which takes the main character and an enemy and returns a bool, plus
 * IterateAfterHurt.
 */
using UnityEngine;

public interface IEnemyAction 
{
	bool IterateAfterHurt		{ get; }

	bool DoAction(	MainCharacter		character
	             , Unit				enemy);
}
