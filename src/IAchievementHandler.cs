/*
 * Declares what an achievement handler exposes: an id, a name and state flags, Init from an
 * AchievementProfileBase, a set of game-event callbacks that return nothing, saving and loading
 * through CreateNode and ReadNode, and server and Google synchronization whose outcome arrives
 * through Action<bool> callbacks.
 */
using UnityEngine;
using System;
using System.Xml;

public interface IAchievementHandler
{
	int			Id				{get;}
	bool		IsArrived		{get;set;}
	bool 		IsServerSynchronized{ get; set;}
	bool 		IsGoogleSynchronized{ get;}
	bool		IsDirty			{get;set;}
	string		Name			{get;}
	string 		ServerProgress	{ get; }
	bool 		HasContent		{ get; }

	void 	Init			(AchievementProfileBase profile);
	void 	CheckArrive		();
	void 	OnLevelComplete	();
	XmlNode 	CreateNode	(XmlDocument	document);
	void 	ReadNode		(XmlNode		node);

	void 	OnCriticalDeath		();
	void 	OnEnemyKilled		(Unit killer, Unit victim, Projectile projectile);
	void 	OnInteractiveObjectDestoyed		(IInteractiveObject interactiveObject);
	void 	OnLevelStarted		();
	void 	OnSkillOppened		();
	void 	OnTutorialComplete	();
	void	OnCharacterMissed	();
	void	OnCharacterKilled	();
	void	OnBreakLevelAndRestart();
	void	OnBuffStarted(AbstractBuff buff);
	void	OnBuffStopped(AbstractBuff buff);
	void	OnInstantKill(Unit victim);
	void 	UploadProgress(Action<bool> result);
	void 	DownloadProgress(Action<bool> result);
	void 	MergeServerProgress(string progress);
	void 	SynchronizeWithGoogle(Action<bool> callback);
}
