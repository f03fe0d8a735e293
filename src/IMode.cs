/*
 * Declares a game mode: read-only objectives status, icon, name and base profile, and a settable
 * material-change flag. Init takes a GameModeProfileBase and returns bool, alongside Erase, Reset,
 * OnGameGui, and CheckKillForCounter, which answers per interactive object.
 */
using UnityEngine;

public interface IMode
{
	bool				IsLevelObjectivesComplete		{ get; }
	bool				IsMaterialChangeEnabled			{ get; set; }
	string				IconName						{ get;}
	string              ModeName                        { get;}
	GameModeProfileBase BaseProfile						{ get; }

	bool				Init							(GameModeProfileBase	profile);
	void				Erase							();
	void				Reset							();
	void				OnGameGui						();
	bool				CheckKillForCounter				(IInteractiveObject interactiveObject);
}
