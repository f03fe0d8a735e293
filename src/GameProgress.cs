/*
 * Keeps each player's game progress in memory and stores all of it in one encrypted XML file under
 * Unity's persistent data path. GameProgress owns a dictionary of PlayerProgress keyed by player
 * id, plus lookup tables filled by InitLevelIdxNameMatching that link level indices, asset names
 * and star thresholds; those tables must be filled before index-based calls such as
 * SetCurrenPlayerLevelProgress can find a level. Saving goes from GameProgress to PlayerProgress
 * to LevelProgressData, each adding its own XML node, then encrypts the text and writes it as
 * ASCII bytes. Loading reverses that path and rebuilds the player dictionary from scratch. Level
 * records keep only the best score, and per-level and per-skill synchronization flags are saved
 * and loaded with them.
 */
#region using statements

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using UnityEngine;

#endregion

public class GameProgress
{
	#region Variables

	/// <summary>
	/// Maps a level asset name to its index. Only levels with a non-zero LevelIndex are added, so 0
	/// can serve as "unknown level".
	/// </summary>
	private readonly Dictionary<string, int> _levelNameIdxMap = new Dictionary<string, int>();
	private readonly Dictionary<int, string> _levelIdxNameMap = new Dictionary<int, string>();
	/// <summary>
	/// Maps a level index to its thresholds list in bronze, silver, gold order, as filled by
	/// InitLevelIdxNameMatching.
	/// </summary>
	private readonly Dictionary<int, List<int>> _levelStarsMap = new Dictionary<int, List<int>>();

	/// <summary>
	/// Keyed by the player id that SetProgress and the other per-player calls receive; for the
	/// current player this is the profile's SocialNetworkId.
	/// </summary>
	private Dictionary<string, PlayerProgress> _playersProgress = new Dictionary<string, PlayerProgress>();

	#endregion

	#region Properties

	public Dictionary<string, PlayerProgress> PlayersProgress { get { return _playersProgress; } private set { _playersProgress = value; } }
	/// <summary>
	/// Built again on each read, so loading and saving always use the same path.
	/// </summary>
	public string ProgressDataFile { get { return Application.persistentDataPath + "/" + "SavedGame.dat"; } }

	public PlayerProgress CurrentPlayerProgress
	{
		get
		{
			IPlayerProfile curPlayer = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer;
			// Returns null when no player is logged in or that player has no entry yet; it never
			// creates an entry.
			return curPlayer != null && PlayersProgress.ContainsKey(curPlayer.SocialNetworkId) ? PlayersProgress[curPlayer.SocialNetworkId] : null;
		}
	}

	public PlayerProgress FirstPlayerProgress
	{
		get
		{
			// Takes the first non-null key in the dictionary's enumeration order and returns null
			// when there is none.
			string existingPlayerkey =
				InGameData.Instance.Progress.PlayersProgress.Keys.FirstOrDefault(x => x != null);
			return existingPlayerkey != null ? PlayersProgress[existingPlayerkey] : null;
		}
	}
	#endregion


	#region Methods

	/// <summary>
	/// Must run before any lookup by level index or name. The two name maps are cleared first, so
	/// levels whose assets are gone no longer resolve.
	/// </summary>
	public void InitLevelIdxNameMatching()
	{
		_levelNameIdxMap.Clear();
		_levelIdxNameMap.Clear();

		LevelInfo[] levelsInfo = Resources.LoadAll<LevelInfo>("DesignData/LevelInfos/");
		// Levels with index 0 are skipped, because 0 is the fallback GetLevelIdxByName returns for
		// an unknown name.
		foreach (LevelInfo levelInfo in levelsInfo.Where(x => x.LevelIndex != 0))
		{
			_levelNameIdxMap[levelInfo.name] = levelInfo.LevelIndex;
			_levelIdxNameMap[levelInfo.LevelIndex] = levelInfo.name;
			// The order bronze, silver, gold is what the star loop in SetProgress depends on.
			_levelStarsMap[levelInfo.LevelIndex] = new List<int>()
			{
				levelInfo.BronzeStarScore,
				levelInfo.SilverStarScore,
				levelInfo.GoldStarScore
			};
		}
	}

	public string GetLevelNameByIdx(int idx)
	{
		// An unknown index gives string.Empty, which SetCurrenPlayerLevelProgress treats as "no
		// such level".
		return _levelIdxNameMap.Get(idx, string.Empty);
	}

	public int GetLevelIdxByName(string name)
	{
		return _levelNameIdxMap.Get(name, 0);
	}
	
	/// <summary>
	/// When no file exists, the callback gets false and the in-memory players are left as they are.
	/// Otherwise Parse replaces every player, and true is passed once the file was read, even if
	/// the XML was invalid and left the dictionary empty.
	/// </summary>
	public void LoadProgress(Action<bool> loadCompleteAction)
	{
		string watcherFile = ProgressDataFile;
		if (!File.Exists(watcherFile))
		{
			if (loadCompleteAction != null)
				loadCompleteAction.Invoke(false);
			return;
		}

		using (FileStream fs = File.Open(watcherFile, FileMode.Open))
		{
			int length = (int) fs.Length;
			byte[] b = new byte[length];
			// The whole file goes into one buffer sized from the stream length.
			fs.Read(b, 0, length);

			// ASCII decoding matches the ASCII encoding used in SaveProgress. The same key string
			// must be used here and in Encrypt, or the text will not decrypt.
			string stringDocument = Encoding.ASCII.GetString(b);
			stringDocument = AESEncryptor.Decrypt(stringDocument, "GameProgress");
			Parse(stringDocument);
		}

		if (loadCompleteAction != null)
			loadCompleteAction.Invoke(true);
	}

	/// <summary>
	/// First lets the current profile save its own data, then writes every player in the
	/// dictionary, not only the current one. FileMode.Create truncates any old file. The callback
	/// always gets true, and exceptions from the file calls reach the caller.
	/// </summary>
	public void SaveProgress(Action<bool> saveCompleteAction = null)
	{
		IPlayerProfile curPlayer = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer;
		if (curPlayer != null)
			curPlayer.SaveData();

		string watcherFile = ProgressDataFile;
		string stringDocument = GetXmlDocument();
		stringDocument = AESEncryptor.Encrypt(stringDocument, "GameProgress");

		byte[] b = Encoding.ASCII.GetBytes(stringDocument);
		using (FileStream fs = File.Open(watcherFile, FileMode.Create))
			fs.Write(b, 0, b.Length);

		if (saveCompleteAction != null)
			saveCompleteAction.Invoke(true);
	}

	/// <summary>
	/// Only ever sets the flag to true. It returns quietly for a missing player, a missing level or
	/// a flag that is already set. Nothing is written to disk until SaveProgress runs.
	/// </summary>
	public void SetLevelSynchronized(string levelName)
	{
		IPlayerProfile curPlayer = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer;
		if (curPlayer == null || !_playersProgress.ContainsKey(curPlayer.SocialNetworkId))
			return;

		PlayerProgress playerProgress = _playersProgress[curPlayer.SocialNetworkId];
		if (!playerProgress.Progress.ContainsKey(levelName))
			return;

		LevelProgressData levelProgressData = playerProgress.Progress[levelName];
		if (levelProgressData.IsSynchronized)
			return;

		levelProgressData.IsSynchronized = true;
	}

	private string GetXmlDocument()
	{
		XmlDocument document = new XmlDocument();
		// One root holds every player, as a document has only one.
		XmlNode root = document.AppendChild(document.CreateElement("GameProgress"));
		foreach (XmlNode playerProgressNode in PlayersProgress.Select(playerProgress => playerProgress.Value.CreateNode(document)))
			root.AppendChild(playerProgressNode);

		// The indentation and CRLF settings only shape the text; Parse does not depend on them.
		StringBuilder sb = new StringBuilder();
		XmlWriterSettings settings = new XmlWriterSettings
		{
			Indent = true,
			IndentChars = "    ",
			NewLineChars = "\r\n",
			NewLineHandling = NewLineHandling.Replace
		};

		// An XmlWriter over a StringBuilder writes the whole document, including its declaration,
		// into the string that SaveProgress then encrypts.
		using (XmlWriter writer = XmlWriter.Create(sb, settings))
			document.Save(writer);

		return sb.ToString();
	}

	private void Parse(string stringDocument)
	{
		// Clearing first means an empty string or unparsable XML leaves no players in memory at
		// all.
		PlayersProgress.Clear();
		if (stringDocument == string.Empty)
			return;

		XmlDocument document = new XmlDocument();
		// With no resolver, LoadXml does not fetch any external DTD or entity the text refers to.
		document.XmlResolver = null;
		try
		{
			document.LoadXml(stringDocument);
		}
		catch (Exception ex)
		{
			Debug.LogError("error in parse load xml" + "\n" + ex);
			return;
		}
		XmlNode root = document.DocumentElement;
		// Nodes that PlayerProgress.ParseProgress rejects are skipped. If two nodes share a
		// PlayerId, the later one replaces the earlier.
		for (int i = 0; i < root.ChildNodes.Count; i++)
		{
			PlayerProgress parsedPlayerProgress = PlayerProgress.ParseProgress(root.ChildNodes[i]);
			if (parsedPlayerProgress == null)
				continue;
			PlayersProgress[parsedPlayerProgress.PlayerId] = parsedPlayerProgress;
		}
	}

	/// <summary>
	/// Creates a player named "Player" if the id is new. A negative starsCount asks for stars to be
	/// worked out from the level's thresholds. The merge with any existing record is left to
	/// PlayerProgress.SetProgress.
	/// </summary>
	public void SetProgress(string playerId, string levelName, int score, int starsCount, bool isDownloadedProgress = false)
	{
		PlayerProgress playerProgress;
		if (PlayersProgress.ContainsKey(playerId))
		{
			playerProgress = PlayersProgress[playerId];
		}
		else
		{
			playerProgress = new PlayerProgress("Player", playerId);
			PlayersProgress.Add(playerId, playerProgress);
		}
		if (starsCount < 0)
		{
			starsCount = 0;
			// GetLevelIdxByName returns 0 for an unknown name, and no thresholds are stored under
			// 0, so an unknown level ends with 0 stars.
			int levelIdx = GetLevelIdxByName(levelName);
			if (levelIdx != 0 && _levelStarsMap.ContainsKey(levelIdx))
			{
				List<int> thresholds = _levelStarsMap[levelIdx];
				// Keeps the count of thresholds up to the last one the score reaches (1 to 3, as
				// LevelScenario.GetStarsCount), so each list must stay in bronze, silver, gold order
				// with rising scores. With no thresholds for the level the result stays 0.
				for (int i = 0; i < thresholds.Count; i++)
				{
					// Example: thresholds 100, 200, 300 and score 250 give 1 at i=0 and 2 at i=1.
					// At i=2, 300 is more than 250, so the result is 2.
					if (score >= thresholds[i])
						starsCount = i + 1;
				}
			}
		}
		playerProgress.SetProgress(levelName, score, starsCount, isDownloadedProgress);
	}

	/// <summary>
	/// Only an InternalPlayerProfile with an existing progress entry is updated; anything else
	/// reports false. After copying the slot count, the whole file is saved, and true is reported
	/// whatever SaveProgress passes back.
	/// </summary>
	public void UpdateCurrenPlayerExternalSkillSlots(Action<bool> result)
	{
		InternalPlayerProfile curPlayer = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer as InternalPlayerProfile;
		if (curPlayer == null || !_playersProgress.ContainsKey(curPlayer.SocialNetworkId))
		{
			if (result != null)
				result.Invoke(false);
			return;
		}

		PlayerProgress playerProgress = _playersProgress[curPlayer.SocialNetworkId];
		playerProgress.ExternalSkillSlots = curPlayer.ExternalSkillSlots;
		SaveProgress(
			res =>
			{
				if (result != null)
					result.Invoke(true);
			});
	}

	public void SetCurrenPlayerLevelProgress(int levelId, int score, bool isDownloadedProgress = false)
	{
		// A current player whose InternalNetworkId is 0 counts as no player, so nothing is
		// recorded.
		if (SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer == null || SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer.InternalNetworkId == 0)
			return;

		string levelName = GetLevelNameByIdx(levelId);
		if (string.IsNullOrEmpty(levelName))
			return;
		// Passing -1 makes SetProgress derive the stars from the score and the level's thresholds.
		SetProgress(SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer.SocialNetworkId, levelName, score, -1, isDownloadedProgress);
	}

	/// <summary>
	/// Clears memory only; the file keeps its old content until SaveProgress runs.
	/// </summary>
	public void ClearAllProgress()
	{
		PlayersProgress.Clear();
	}

	public void ClearProgress(string playerId)
	{
		if (!PlayersProgress.ContainsKey(playerId))
			return;
		PlayersProgress.Remove(playerId);
	}

	/// <summary>
	/// Replaces any existing entry for this id with an empty one.
	/// </summary>
	public void CreateEmptyProgress(string playerId)
	{
		PlayersProgress[playerId] = new PlayerProgress("Player", playerId);
	}

	/// <summary>
	/// Adds an empty player if the id is new, then drops only that level's record.
	/// </summary>
	public void ResetProgress(string playerId, string levelName)
	{
		PlayerProgress playerProgress;
		if (PlayersProgress.ContainsKey(playerId))
		{
			playerProgress = PlayersProgress[playerId];
		}
		else
		{
			playerProgress = new PlayerProgress("Player", playerId);
			PlayersProgress.Add(playerId, playerProgress);
		}
		playerProgress.ResetProgress(levelName);
	}

	/// <summary>
	/// Gives false with score and stars set to 0 when either the player or the level has no record.
	/// </summary>
	public bool GetProgress(string playerId, string levelName, out int score, out int starsCount)
	{
		if (!PlayersProgress.ContainsKey(playerId))
		{
			score = 0;
			starsCount = 0;
			return false;
		}
		PlayerProgress playerProgress = PlayersProgress[playerId];
		return playerProgress.GetProgress(levelName, out score, out starsCount);
	}
	
	/// <summary>
	/// Sums the best scores of all recorded levels. This is separate from the stored Score field.
	/// An unknown player gives 0.
	/// </summary>
	public int GetFullScore(string playerId)
	{
		if (!PlayersProgress.ContainsKey(playerId))
			return 0;

		return PlayersProgress[playerId].CalculateFullScore();
	}

	public HashSet<string> GetOpenedSkills(string playerId)
	{
		// Returns null for an unknown player and a fresh copy otherwise, so editing the returned
		// set does not unlock or remove skills.
		return !PlayersProgress.ContainsKey(playerId) ? null : PlayersProgress[playerId].OpenedSkills;
	}

	public void UnlockSkill(string playerId, string skillName)
	{
		// Unlike SetProgress, an unknown player is not created here; the call does nothing.
		if (!PlayersProgress.ContainsKey(playerId))
			return;
		PlayersProgress[playerId].UnlockSkill(skillName);
	}

	public void ResetAllSkills(string playerId)
	{
		if (!PlayersProgress.ContainsKey(playerId))
			return;
		PlayersProgress[playerId].ClearSkills();
	}

	/// <summary>
	/// Does the same as ClearAllProgress: it empties memory only and does not touch the file.
	/// </summary>
	public void Reset()
	{
		PlayersProgress.Clear();
	}
	#endregion
}

/// <summary>
/// One level's best result for one player, stored as a LevelProgress element.
/// </summary>
public class LevelProgressData
{
	#region Constructors

	public LevelProgressData(string levelName, int score, int starsCount)
	{
		LevelName = levelName;
		Score = score;
		StarsCount = starsCount;
	}

	#endregion


	#region Data

	public string LevelName { get; private set; }
	
	public int Score { get; set; }
	public int StarsCount { get; set; }

	/// <summary>
	/// True when the stored result is considered matched with the downloaded one. It is saved as an
	/// attribute so the state survives a restart.
	/// </summary>
	public bool IsSynchronized;
	#endregion


	#region StaticMethods
	public static LevelProgressData ParseNode(XmlNode node)
	{
		// Returns null for any node that is not a LevelProgress element or lacks LevelName, Score
		// or Stars.
		if (node == null || node.Attributes == null || node.Name != "LevelProgress")
			return null;

		XmlAttribute levelName = node.Attributes["LevelName"];
		XmlAttribute score = node.Attributes["Score"];
		XmlAttribute stars = node.Attributes["Stars"];
		XmlAttribute isSyncAttribute = node.Attributes["IsSynchronized"];
		if (levelName == null || score == null || stars == null)
			return null;


		string levelNameVal = levelName.Value;
		// A non-numeric Score or Stars makes int.Parse throw. The try in GameProgress.Parse covers
		// only LoadXml, so that exception reaches the caller of LoadProgress.
		int scoreVal = int.Parse(score.Value);
		int starsVal = int.Parse(stars.Value);

		bool isSyncVal = false;

		if(isSyncAttribute != null)
			bool.TryParse(isSyncAttribute.Value, out isSyncVal);

		return new LevelProgressData(levelNameVal, scoreVal, starsVal) {IsSynchronized = isSyncVal};
	}

	public XmlNode CreateNode(XmlDocument document)
	{
		XmlElement levelProgressNode = document.CreateElement("LevelProgress");

		XmlAttribute levelNameAttribute = document.CreateAttribute("LevelName");
		levelNameAttribute.Value = LevelName;

		XmlAttribute scoreAttribute = document.CreateAttribute("Score");
		scoreAttribute.Value = Score.ToString();

		XmlAttribute starsAttribute = document.CreateAttribute("Stars");
		starsAttribute.Value = StarsCount.ToString();

		XmlAttribute syncAttribute = document.CreateAttribute("IsSynchronized");
		// bool.ToString writes "True" or "False", which bool.TryParse in ParseNode reads back
		// regardless of case.
		syncAttribute.Value = IsSynchronized.ToString();

		levelProgressNode.Attributes.Append(levelNameAttribute);
		levelProgressNode.Attributes.Append(scoreAttribute);
		levelProgressNode.Attributes.Append(starsAttribute);
		levelProgressNode.Attributes.Append(syncAttribute);

		return levelProgressNode;
	}
	#endregion
}

/// <summary>
/// One player's saved state: level records, unlocked skills, lives, invited friends and counters.
/// It is read and written as a PlayerProgress element.
/// </summary>
public class PlayerProgress
{
	#region Variables

	/// <summary>
	/// Keyed by level asset name, the same name GameProgress.GetLevelNameByIdx returns.
	/// </summary>
	private Dictionary<string, LevelProgressData> _progress = new Dictionary<string, LevelProgressData>();
	public int Score;
	public int ExternalSkillSlots;

	/// <summary>
	/// Keys are the unlocked skills; each value tells whether that unlock is synchronized.
	/// </summary>
	private readonly Dictionary<string, bool> _openedSkills = new Dictionary<string, bool>();

	public DateTime LastFacebookInviteTime = new DateTime();
	public List<string> InvitedFacebookFriendsIds = new List<string>();
	/// <summary>
	/// Maps a gate name to the ids of friends invited for it.
	/// </summary>
	public Dictionary<string, List<string>> InvitedFacebookFriendsForGates = new Dictionary<string, List<string>>();

	private int _extraAmulets = 0;
	private bool _infinityLives = false;

	#endregion

	#region Constructors

	public PlayerProgress(string playerName, string playerId)
	{
		PlayerName = playerName;
		PlayerId = playerId;
	}

	#endregion


	#region Data

	public Dictionary<string, LevelProgressData> Progress
	{
		get { return _progress; }
		private set { _progress = value; }
	}

	public HashSet<string> OpenedSkills
	{
		// Each read builds a new set, so callers cannot change the unlocked skills through it.
		get { return new HashSet<string>( _openedSkills.Keys); }
	}

	public string PlayerName { get; private set; }
	public string PlayerId { get; private set; }

	public int LastLevelId { get; set; }
	public int LivesCount { get; set; }

	public int ExtraAmulets
	{
		get { return _extraAmulets; }
		set { _extraAmulets = value; }
	}
	public bool InfinityLives
	{
		get { return _infinityLives; }
		set { _infinityLives = value; }
	}
	public DateTime LastLiveUpdateTime { get; set; }

	public IEnumerable<string> NonSynchronizedSkills
	{
		// Evaluated lazily against the live dictionary, so it reflects unlocks made before
		// enumeration starts.
		get { return _openedSkills.Where(x => !x.Value).Select(x => x.Key); }
	}

	#endregion


	#region Methods

	public void RenamePlayer(string newName)
	{
		PlayerName = newName;
	}
	#endregion


	#region StaticMethods

	/// <summary>
	/// Only PlayerName and PlayerId are required; without them the node is rejected. Other
	/// attributes fall back to defaults: 5 lives, the current UnbiasedTime.UtcNow, and 0 or false
	/// for the rest.
	/// </summary>
	public static PlayerProgress ParseProgress(XmlNode node)
	{
		if (node == null || node.Attributes == null)
			return null;
		
		XmlAttribute playerName = node.Attributes["PlayerName"];
		XmlAttribute playerId = node.Attributes["PlayerId"];

		XmlAttribute lastLevelIdxAttribute = node.Attributes["LastLevelId"];
		XmlAttribute livesAttribute = node.Attributes["Lives"];
		XmlAttribute lastLiveUpdateTimeAttribute = node.Attributes["LastLiveUpdateTime"];
		XmlAttribute scoreAttribute = node.Attributes["Score"];
		XmlAttribute externalSkillSlotsAttribute = node.Attributes["ExternalSkillSlots"];
		XmlAttribute extraAmulets = node.Attributes["ExtraAmulets"];
		XmlAttribute infinityLives = node.Attributes["InfinityLives"];

		if (playerName == null || playerId == null)
			return null;

		// The default applies only when the attribute is missing. A present but unparsable value
		// becomes 0, because TryParse overwrites its output on failure, so Lives="x" gives 0
		// lives, not 5.
		int livesCount = 5;
		if (livesAttribute != null)
			int.TryParse(livesAttribute.Value, out livesCount);

		DateTime lastLiveUpdateTime = UnbiasedTime.UtcNow;
		if (lastLiveUpdateTimeAttribute != null)
			DateTime.TryParse(lastLiveUpdateTimeAttribute.Value, out lastLiveUpdateTime);

		int score = 0;
		if (scoreAttribute != null)
			int.TryParse(scoreAttribute.Value, out score);

		int externalSkillSlots = 0;
		if (externalSkillSlotsAttribute != null)
			int.TryParse(externalSkillSlotsAttribute.Value, out externalSkillSlots);

		int extraAmuletsValue = 0;
		if (extraAmulets != null)
			int.TryParse(extraAmulets.Value, out extraAmuletsValue);

		bool infinityLivesValue = false;
		if (infinityLives != null)
			bool.TryParse(infinityLives.Value, out infinityLivesValue);

		PlayerProgress result = new PlayerProgress(playerName.Value, playerId.Value){
			PlayerName = playerName.Value,
			PlayerId = playerId.Value,
			LastLevelId = lastLevelIdxAttribute == null ? 0 : int.Parse(lastLevelIdxAttribute.Value),
			LivesCount = livesCount,
			LastLiveUpdateTime = lastLiveUpdateTime,
			Score = score,
			ExternalSkillSlots = externalSkillSlots,
			ExtraAmulets = extraAmuletsValue,
			InfinityLives = infinityLivesValue
		};

		for (int j = 0; j < node.ChildNodes.Count; j++)
		{
			XmlNode child = node.ChildNodes[j];
			// Child elements with any other name are ignored.
			switch (child.Name)
			{
				case "Progress":
					for (int k = 0; k < child.ChildNodes.Count; k++)
					{
						LevelProgressData levelProgressData = LevelProgressData.ParseNode(child.ChildNodes[k]);
						if (levelProgressData == null)
							continue;

						// A level name that appears twice keeps the later record.
						if (result.Progress.ContainsKey(levelProgressData.LevelName))
							result.Progress[levelProgressData.LevelName] = levelProgressData;
						else
							result.Progress.Add(levelProgressData.LevelName, levelProgressData);
					}
					break;

				case "Skills":
					for (int k = 0; k < child.ChildNodes.Count; k++)
					{
						XmlNode skillNode = child.ChildNodes[k];
						if (skillNode.Name != "Skill" || skillNode.Attributes == null)
							continue;

						XmlAttribute skillName = skillNode.Attributes["SkillName"];
						XmlAttribute synchronizedAttribute = skillNode.Attributes["IsSynchronized"];
						if (skillName == null || string.IsNullOrEmpty((skillName).Value))
							continue;

						bool isSyncVal = false;
						if (synchronizedAttribute != null)
							bool.TryParse(synchronizedAttribute.Value, out isSyncVal);

						// A duplicate skill name keeps the flag of the last occurrence.
						result._openedSkills[skillName.Value] = isSyncVal;
					}
					break;

				case "InvitedFacebookFriends":
					XmlAttribute lastInviteTime = child.Attributes["LastFacebookInviteTime"];
					DateTime outDt = new DateTime();
					// If the time is missing or unparsable, LastFacebookInviteTime keeps its
					// default DateTime value.
					if (lastInviteTime != null && DateTime.TryParse(lastInviteTime.Value, out outDt))
						result.LastFacebookInviteTime = outDt;
					for (int k = 0; k < child.ChildNodes.Count; k++)
					{
						XmlNode friendNode = child.ChildNodes[k];
						if (friendNode.Name != "Friend" || friendNode.Attributes == null)
							continue;

						XmlAttribute friendIdAttribute = friendNode.Attributes["id"];
						if (friendIdAttribute == null)
							continue;

						result.InvitedFacebookFriendsIds.Add(friendIdAttribute.Value);
					}
					break;
				case "InvitedFacebookFriendsForGates":
					ParseInvitedFacebookFriendsForGates(child, result);
					break;
			}
		}

		return result;
	}

	/// <summary>
	/// Writes the invite time and one Friend element per stored id, in list order.
	/// </summary>
	private void SaveInvitedFacebookFriends(XmlDocument document, XmlElement playerProgressNode)
	{
		XmlElement invitesNode = document.CreateElement("InvitedFacebookFriends");
		playerProgressNode.AppendChild(invitesNode);

		var lastInviteAttribute = document.CreateAttribute("LastFacebookInviteTime");
		invitesNode.Attributes.Append(lastInviteAttribute);

		lastInviteAttribute.Value = LastFacebookInviteTime.ToString();

		foreach (string invitedId in InvitedFacebookFriendsIds)
		{
			XmlElement friendNode = document.CreateElement("Friend");
			invitesNode.AppendChild(friendNode);

			XmlAttribute idAttribute = document.CreateAttribute("id");
			friendNode.Attributes.Append(idAttribute);

			idAttribute.Value = invitedId;
		}

	}

	/// <summary>
	/// If a gate name appears twice, the friends of both elements end up in the same list.
	/// </summary>
	private static void ParseInvitedFacebookFriendsForGates(XmlNode node, PlayerProgress playerProgress)
	{
		if (node == null || playerProgress == null)
			return;

		for (int i = 0; i < node.ChildNodes.Count; i++)
		{
			XmlNode gateNode = node.ChildNodes[i];
			if (gateNode.Name != "Gate" || gateNode.Attributes == null)
				continue;

			XmlAttribute gateNameAttribute = gateNode.Attributes["name"];
			if (gateNameAttribute == null)
				continue;

			if (!playerProgress.InvitedFacebookFriendsForGates.ContainsKey(gateNameAttribute.Value))
				playerProgress.InvitedFacebookFriendsForGates[gateNameAttribute.Value] = new List<string>();

			List<string> invitedList = playerProgress.InvitedFacebookFriendsForGates[gateNameAttribute.Value];

			for (int j = 0; j < gateNode.ChildNodes.Count; j++)
			{
				XmlNode friendNode = gateNode.ChildNodes[j];
				if (friendNode.Name != "Friend" || friendNode.Attributes == null)
					continue;

				XmlAttribute friendIdAttribute = friendNode.Attributes["id"];
				if (friendIdAttribute == null)
					continue;

				invitedList.Add(friendIdAttribute.Value);
			}
		}
	}

	private void SaveInvitedFacebookFriendsForGates(XmlDocument document, XmlElement playerProgressNode)
	{
		XmlElement gatesNode = document.CreateElement("InvitedFacebookFriendsForGates");
		playerProgressNode.AppendChild(gatesNode);

		foreach (var pair in InvitedFacebookFriendsForGates)
		{
			XmlElement gateElement = document.CreateElement("Gate");
			gatesNode.AppendChild(gateElement);

			var nameAttribute = document.CreateAttribute("name");
			gateElement.Attributes.Append(nameAttribute);
			nameAttribute.Value = pair.Key;

			// A gate with a null or empty list still gets a named Gate element, so on reload it
			// comes back as an empty list.
			var gate = InvitedFacebookFriendsForGates[pair.Key];
			if (gate == null || !gate.Any())
				continue;

			foreach (string friendId in gate)
			{
				XmlElement friendNode = document.CreateElement("Friend");
				gateElement.AppendChild(friendNode);

				XmlAttribute idAttribute = document.CreateAttribute("id");
				idAttribute.Value = friendId;
				friendNode.Attributes.Append(idAttribute);
			}
		}
	}

	/// <summary>
	/// Adds the player attributes, then the Progress, Skills, InvitedFacebookFriends and
	/// InvitedFacebookFriendsForGates children that ParseProgress reads back.
	/// </summary>
	public XmlNode CreateNode(XmlDocument document)
	{
		XmlElement playerProgressNode = document.CreateElement("PlayerProgress");

		XmlAttribute playerNameAttribute = document.CreateAttribute("PlayerName");
		XmlAttribute playerIdAttribute = document.CreateAttribute("PlayerId");
		XmlAttribute lastLevelIdxAttribute = document.CreateAttribute("LastLevelId");
		XmlAttribute livesAttribute = document.CreateAttribute("Lives");
		XmlAttribute extraAmuletsAttribute = document.CreateAttribute("ExtraAmulets");
		XmlAttribute infinityLivesAttribute = document.CreateAttribute("InfinityLives");
		XmlAttribute lastLiveUpdateTimeAttribute = document.CreateAttribute("LastLiveUpdateTime");
		XmlAttribute scoreAttribute = document.CreateAttribute("Score");
		XmlAttribute externalSkillSlotsAttribute = document.CreateAttribute("ExternalSkillSlots");

		playerNameAttribute.Value = PlayerName;
		playerIdAttribute.Value = PlayerId;
		lastLevelIdxAttribute.Value = LastLevelId.ToString();
		// When a LiveController instance exists, its lives and update time are written instead of
		// this object's fields. Every player saved at that moment gets those same values.
		livesAttribute.Value = LiveController.Instance == null ? LivesCount.ToString() : LiveController.Instance.Lives.ToString();
		lastLiveUpdateTimeAttribute.Value = LiveController.Instance == null ? LastLiveUpdateTime.ToString() : LiveController.Instance.LastLiveUpdateTime.ToString();
		scoreAttribute.Value = Score.ToString();
		externalSkillSlotsAttribute.Value = ExternalSkillSlots.ToString();
		extraAmuletsAttribute.Value = ExtraAmulets.ToString();
		infinityLivesAttribute.Value = InfinityLives.ToString();

		playerProgressNode.Attributes.Append(playerNameAttribute);
		playerProgressNode.Attributes.Append(playerIdAttribute);
		playerProgressNode.Attributes.Append(lastLevelIdxAttribute);
		playerProgressNode.Attributes.Append(livesAttribute);
		playerProgressNode.Attributes.Append(extraAmuletsAttribute);
		playerProgressNode.Attributes.Append(infinityLivesAttribute);
		playerProgressNode.Attributes.Append(lastLiveUpdateTimeAttribute);
		playerProgressNode.Attributes.Append(scoreAttribute);
		playerProgressNode.Attributes.Append(externalSkillSlotsAttribute);

		XmlElement progressNode = document.CreateElement("Progress");
		playerProgressNode.AppendChild(progressNode);

		foreach (XmlNode levelProgressDataNode in Progress.Select(levelProgressData => levelProgressData.Value.CreateNode(document)))
			progressNode.AppendChild(levelProgressDataNode);

		XmlElement skillsNode = document.CreateElement("Skills");
		playerProgressNode.AppendChild(skillsNode);
		foreach(var pair in _openedSkills)
		{
			XmlElement skillNode = document.CreateElement("Skill");
			skillsNode.AppendChild(skillNode);

			XmlAttribute skillNameAttribute = document.CreateAttribute("SkillName");
			skillNameAttribute.Value = pair.Key;
			skillNode.Attributes.Append(skillNameAttribute);

			XmlAttribute syncAttribute = document.CreateAttribute("IsSynchronized");
			syncAttribute.Value = pair.Value.ToString();
			skillNode.Attributes.Append(syncAttribute);
		}

		SaveInvitedFacebookFriends(document, playerProgressNode);
		SaveInvitedFacebookFriendsForGates(document, playerProgressNode);

		return playerProgressNode;
	}

	/// <summary>
	/// Replaces any existing record unconditionally, with no score comparison, unlike SetProgress.
	/// </summary>
	public void AddProgress(LevelProgressData levelProgressData)
	{
		if (Progress.ContainsKey(levelProgressData.LevelName))
			Progress[levelProgressData.LevelName] = levelProgressData;
		else
			Progress.Add(levelProgressData.LevelName, levelProgressData);
	}

	/// <summary>
	/// Keeps the best result. Only a strictly higher score replaces the stored score and stars;
	/// stars alone are never compared. A lower downloaded score marks the local record
	/// unsynchronized. Example: stored 500, downloaded 300 keeps 500 and sets IsSynchronized to
	/// false.
	/// </summary>
	public void SetProgress(string levelName, int score, int starsCount, bool isDownloadedProgress = false)
	{
		if (Progress.ContainsKey(levelName))
		{
			LevelProgressData levelProgressData = Progress[levelName];
			if (levelProgressData.Score < score)
			{
				levelProgressData.StarsCount = starsCount;
				levelProgressData.Score = score;
			}  
			else if (isDownloadedProgress && levelProgressData.Score > score)
				levelProgressData.IsSynchronized = false;
		}
		else
		{
			// A new record counts as synchronized only when it came from downloaded progress.
			LevelProgressData levelProgressData = new LevelProgressData(levelName, score, starsCount) {IsSynchronized = isDownloadedProgress};
			Progress[levelProgressData.LevelName] = levelProgressData;
		}
	}

	public void ClearProgress()
	{
		Progress.Clear();
	}

	public void ResetProgress(string levelName)
	{
		Progress.Remove(levelName);
	}

	public bool GetProgress(string levelName, out int score, out int starsCount)
	{
		if (!Progress.ContainsKey(levelName))
		{
			score = 0;
			starsCount = 0;
			return false;
		}
		LevelProgressData levelProgressData = Progress[levelName];
		score = levelProgressData.Score;
		starsCount = levelProgressData.StarsCount;
		return true;
	}

	public void UnlockSkill(string skillName, bool isSynchronized = false)
	{
		// A skill already marked synchronized is never set back to unsynchronized. An
		// unsynchronized one can be raised to true by a later call.
		if (_openedSkills.ContainsKey(skillName) && _openedSkills[skillName])
			return;

		_openedSkills[skillName] = isSynchronized;
	}

	public int CalculateFullScore()
	{
		return Progress.Values.Sum(progress => progress.Score);
	}

	public void ClearSkills()
	{
		_openedSkills.Clear();
	}
	#endregion
}
