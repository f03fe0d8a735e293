/*
 * Keeps a single persistent Unity object that owns every achievement handler, passes game events
 * to the handlers not yet arrived, and keeps their state in step with an encrypted local file, the
 * game's XML-RPC server and Google Play. At startup it loads handler profiles from Resources and
 * restores saved state. If the file loaded, it then pushes arrivals to Google. Level completion
 * and an internal-network login start the server pass, which fetches and merges each handler's
 * server record, commits those still unsynchronized, then saves. Every network step is a callback
 * chain, so a request starts only after the previous reply arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

using UnityEngine;

public class AchievementController :
    MonoBehaviour,
    IInteractiveObjectListener,
    ILoginStateListener
{
    /// <summary>
    /// Awake assigns this, so it points at the most recently awakened controller; OnDestroy clears
    /// it only when called on that same instance.
    /// </summary>
    public static AchievementController Instance { get; private set; }
    /// <summary>
    /// Encrypted state file under Unity's persistent data path; LoadDataFile reads it and
    /// SaveDataFile overwrites it whole.
    /// </summary>
    public string AchievementDataFile { get { return Application.persistentDataPath + "/ADF.dat"; } }
    public string CurrentLevelName;

    /// <summary>
    /// Handlers are keyed by their profile asset name, which is also the Name attribute matched
    /// when loading the file; a later profile with the same name replaces the earlier one.
    /// </summary>
    private readonly Dictionary<string, IAchievementHandler> _achievementHandlers =
        new Dictionary<string, IAchievementHandler>();

    /// <summary>
    /// Создает экземпляр AchievementController, если он не был создан ранее.
    /// </summary>
    public static void Init() {
        // A second call does nothing while a controller exists; AddComponent runs Awake at once,
        // and Awake assigns Instance itself.
        if (Instance != null) {
            return;
        }
        GameObject obj = new GameObject("AchievementController");
        Instance = obj.AddComponent<AchievementController>();
    }

    private void Awake() {
        // Keeps the controller and its handlers alive across scene loads, so achievement state
        // outlives each level.
        DontDestroyOnLoad(gameObject);
        Instance = this;
        InitHandlers();
    }

    private void Start() {
        // Subscribes to login changes so OnNetworkStateChanged can run the server or Google sync
        // once a network logs in.
        SocialNetworkManager.Instance.AddLoginStateListener(this);
    }

    /// <summary>
    /// Saves after a short delay without blocking the caller; result receives SaveDataFile's
    /// success flag.
    /// </summary>
    public void AsyncSaveState(Action<bool> result) {
        StartCoroutine(SaveData(result));
    }

    private IEnumerator SaveData(Action<bool> result) {
        // WaitForSeconds uses scaled time, so while Time.timeScale is zero the save waits until
        // time resumes.
        yield return new WaitForSeconds(0.4f);
        SaveDataFile(result);
    }

    private void OnDestroy() {
        if (SocialNetworkManager.Instance != null) {
            SocialNetworkManager.Instance.RemoveLoginStateListener(this);
        }
        // Only the live singleton clears Instance, so destroying a stray duplicate leaves the real
        // one reachable.
        if (this == Instance) {
            Instance = null;
        }
    }

    /// <summary>
    /// Subscribes to interactive-object events for the level, lets each unarrived handler reset its
    /// per-level state, then runs one CheckArrive pass.
    /// </summary>
    public void OnLevelStarted() {
        InteractiveObjectListener.AddInteractiveObjectListener(this);
        IEnumerable<IAchievementHandler> achievements = _achievementHandlers.Values.Where(x => !x.IsArrived);
        foreach (IAchievementHandler handler in achievements) {
            handler.OnLevelStarted();
        }
        IterateHandlers();
    }

    /// <summary>
    /// Stops interactive-object events, lets unarrived handlers judge the finished level, then
    /// starts the sync chain.
    /// </summary>
    public void OnLevelComplete() {
        InteractiveObjectListener.RemoveInteractiveObjectListener(this);
        IEnumerable<IAchievementHandler> achievements = _achievementHandlers.Values.Where(x => !x.IsArrived);
        foreach (IAchievementHandler handler in achievements) {
            handler.OnLevelComplete();
        }
        // Handlers dirtied by a new arrival or a finished Google report are flagged for a server
        // commit; the list is built first, so the filter runs once.
        LinkedList<IAchievementHandler> updatedAchievementList =
            _achievementHandlers.Values.Where(x => x.IsDirty).ToLinkedList();
        foreach (IAchievementHandler handler in updatedAchievementList) {
            handler.IsServerSynchronized = false;
        }
        // The server checkout and the save run whatever the Google result was, because the
        // callback ignores r.
        SyncWithGoogle(
            r => {
                AsyncSaveState(null);
                CheckOutAchievements(null);
            });
    }

    /// <summary>
    /// Commits handlers to the server one at a time: each reply removes the list head and recurses
    /// on the rest. A failed request only leaves that handler's flags unchanged, so the chain still
    /// ends with true. The list is consumed, and both callers pass a freshly built one.
    /// </summary>
    private void CommitAchievements(
        LinkedList<IAchievementHandler> achievements,
        IPlayerProfile player,
        Action<bool> result)
    {
        // An empty list succeeds even with no player logged in, and nothing is sent.
        if (!achievements.Any()) {
            result.UseCallback(true);
            return;
        }
        // Without a player on the internal network there is no UserId to send, so the whole commit
        // reports false.
        if (player == null || player.InternalNetworkId == 0) {
            result.UseCallback(false);
            return;
        }
        IAchievementHandler achievement = achievements.First.Value;
        SetAchievementRequest setAchievementRequest = new SetAchievementRequest {
            IsArrived = achievement.IsArrived,
            Progress = achievement.ServerProgress,
            AchievementId = achievement.Id,
            UserId = player.InternalNetworkId
        };
        XmlRpcHandler.SendRequest(
            setAchievementRequest,
            (info) => {
                // Only a clean reply clears the dirty flag and marks the server copy current.
                if (info.NoErrors) {
                    achievement.IsDirty = false;
                    achievement.IsServerSynchronized = true;
                }
                achievements.RemoveFirst();
                CommitAchievements(achievements, player, result);
            });
    }

    /// <summary>
    /// Losing or quitting a level only unsubscribes; handlers get no OnLevelComplete here, so no
    /// arrival is judged or synced.
    /// </summary>
    public void OnLevelLosed()
    {
        InteractiveObjectListener.RemoveInteractiveObjectListener(this);
    }

    public void OnBreakLevel()
    {
        InteractiveObjectListener.RemoveInteractiveObjectListener(this);
    }

    public void OnInteractiveObjectKilled(IInteractiveObject interactiveObject)
    {
    }

    public void OnInteractiveObjectHurt(IInteractiveObject interactiveObject)
    {
    }

    public void OnInteractiveObjectStarted(IInteractiveObject interactiveObject)
    {
    }

    private void InitHandlers() {
        StartCoroutine(InitHandlersCoroutine());
    }

    /// <summary>
    /// Rebuilds the handler set from every AchievementProfileBase asset under
    /// DesignData/Achievements, then overlays saved state.
    /// </summary>
    private IEnumerator InitHandlersCoroutine() {
        _achievementHandlers.Clear();
        // Waits one frame before loading; until then the dictionary is empty and any dispatched
        // event reaches no handler.
        yield return null;
        AchievementProfileBase[] achievementProfiles =
            Resources.LoadAll<AchievementProfileBase>("DesignData/Achievements");
        foreach (AchievementProfileBase achievementProfileBase in achievementProfiles) {
            IAchievementHandler handler = achievementProfileBase.CreateAndInitHandler();
            // Profiles that produce no handler are skipped.
            if (handler != null) {
                _achievementHandlers[handler.Name] = handler;
            }
        }
        LoadDataFile(
            (result) => {
                // A missing or unreadable file skips the Google push, leaving handlers in their
                // freshly created state.
                if (!result) {
                    return;
                }
                SyncWithGoogle(
                    res => {
                        if (res) {
                            // Saves only when SyncWithGoogle reported true, which needs at least
                            // one arrival to have been queued.
                            AsyncSaveState(null);
                        }
                    });
            });
    }

    /// <summary>
    /// Pushes every arrived handler not yet reported to Google, in sequence. False means not logged
    /// in or nothing to push. Otherwise the result is true once the chain stops, even if it stopped
    /// at a failure, since the inner result is dropped.
    /// </summary>
    public void SyncWithGoogle(Action<bool> callback) {
        if (!SocialNetworkManager.GooglePlayController.IsLoggedIn) {
            callback.UseCallback(false);
            return;
        }
        LinkedList<IAchievementHandler> mergeList =
            _achievementHandlers.Where(x => x.Value.IsArrived && !x.Value.IsGoogleSynchronized).
            Select(x => x.Value).
            ToLinkedList();
        if (!mergeList.Any()) {
            callback.UseCallback(false);
            return;
        }
        SyncNextAchievements(mergeList, (res) => callback.UseCallback(true));
    }

    /// <summary>
    /// Takes the head off the list before reporting it and moves on only after a successful report;
    /// the first failure ends the chain with false and leaves the rest for a later call. A handler
    /// with no GoogleId reports false too, so it halts the chain at its position.
    /// </summary>
    private void SyncNextAchievements(LinkedList<IAchievementHandler> achievements, Action<bool> callback) {
        if (!achievements.Any()) {
            callback.UseCallback(true);
            return;
        }
        LinkedListNode<IAchievementHandler> handler = achievements.First;
        achievements.RemoveFirst();
        handler.Value.SynchronizeWithGoogle(
            res => {
                if (!res) {
                    callback.UseCallback(false);
                    return;
                }
                SyncNextAchievements(achievements, callback);
            });
    }

    /// <summary>
    /// Server round trip: merge handlers that carry progress or are still pending, commit every
    /// handler whose server copy is stale, then save. It returns without calling result if there is
    /// no internal network controller or the merge failed. It saves only if the commit chain ended
    /// true.
    /// </summary>
    private void CheckOutAchievements(Action<bool> result) {
        if (SocialNetworkManager.InternalSocialNetworkController == null) {
            return;
        }
        IPlayerProfile player = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer;
        // Arrived handlers with no progress content are not fetched again; the commit below still
        // sends them if their server flag is false.
        LinkedList<IAchievementHandler> merge1List =
            _achievementHandlers.Values.Where(x => x.HasContent || !x.IsArrived).ToLinkedList();
        MergeAchievements(
            merge1List,
            player,
            res1 => {
                if (!res1) {
                    return;
                }
                LinkedList<IAchievementHandler> updatedAchievementList =
                    _achievementHandlers.Values.Where(x => !x.IsServerSynchronized).ToLinkedList();
                CommitAchievements(
                    updatedAchievementList,
                    player,
                    res2 => {
                        if (res2) {
                            AsyncSaveState(result);
                        }
                    });
            });
    }

    /// <summary>
    /// Fetches each handler's server record in turn and merges it into local state. Like
    /// CommitAchievements, it consumes the list, fails only when there is no player, and keeps
    /// going after a failed request.
    /// </summary>
    private void MergeAchievements(
        LinkedList<IAchievementHandler> achievements,
        IPlayerProfile player,
        Action<bool> result)
    {
        if (!achievements.Any()) {
            result.UseCallback(true);
            return;
        }
        if (player == null || player.InternalNetworkId == 0) {
            result.UseCallback(false);
            return;
        }
        IAchievementHandler achievement = achievements.First.Value;
        GetAchievementRequest request = new GetAchievementRequest {
            AchievementId = achievement.Id,
            UserId = player.InternalNetworkId
        };
        XmlRpcHandler.SendRequest(
            request,
            (info) => {
                // continue to sync achievements if error occurred
                if (info.NoErrors && info.Response is GetAchievementResponse) {
                    GetAchievementResponse response = info.Response as GetAchievementResponse;
                    // A local arrival that the server lacks stays unsynced, so it is uploaded.
                    achievement.IsServerSynchronized = response.IsArrived || !achievement.IsArrived;
                    // Arrival is the union of both sides; when the server has an arrival the local
                    // copy lacked, the IsArrived setter marks the handler dirty and unsynced.
                    achievement.IsArrived |= response.IsArrived;
                    achievement.MergeServerProgress(response.Progress);
                }
                achievements.RemoveFirst();
                MergeAchievements(achievements, player, result);
            });
    }

    /// <summary>
    /// Restores saved handler state: reads the whole file as ASCII, decrypts it with AESEncryptor,
    /// parses the XML and passes each matching Achievement element to its handler's ReadNode.
    /// Reports false if the file is missing, the text is not XML or anything throws; handlers
    /// already read keep their loaded state.
    /// </summary>
    private void LoadDataFile(Action<bool> result) {
        try {
            if (!File.Exists(AchievementDataFile)) {
                result.UseCallback(false);
                return;
            }
            using (FileStream fs = File.Open(AchievementDataFile, FileMode.Open)) {
                int length = (int)fs.Length;
                byte[] buffer = new byte[length];
                fs.Read(buffer, 0, length);
                string str = Encoding.ASCII.GetString(buffer);
                str = AESEncryptor.Decrypt(str, "AchievementData");
                XmlDocument xDocument = new XmlDocument();
                try
                {
                    xDocument.LoadXml(str);
                }
                catch (Exception ex)
                {
                    Debug.LogError("error in LoadDataFile in xmlDocument.LoadXml(textDocument)\n" + ex);
                    result.UseCallback(false);
                    return;
                }
                // Only root-level Achievements elements are scanned. Elements without a Name, or
                // with a name no handler has, are ignored, so the next save drops saved entries
                // for profiles that no longer load.
                for (int j = 0; j < xDocument.ChildNodes.Count; j++) {
                    XmlNode obj = xDocument.ChildNodes[j];
                    if (obj.Name != "Achievements") {
                        continue;
                    }
                    for (int i = 0; i < obj.ChildNodes.Count; i++) {
                        XmlNode node = obj.ChildNodes[i];
                        if (node.Name != "Achievement" || node.Attributes == null) {
                            continue;
                        }
                        XmlAttribute nodeName = node.Attributes["Name"];
                        if (nodeName == null) {
                            continue;
                        }
                        string handlerName = nodeName.Value;
                        if (!_achievementHandlers.ContainsKey(handlerName)) {
                            continue;
                        }
                        _achievementHandlers[handlerName].ReadNode(node);
                    }
                }
            }
            result.UseCallback(true);
        } catch (Exception ex) {
            Debug.LogError("error in LoadDataFile\n" + ex);
            result.UseCallback(false);
        }
    }

    /// <summary>
    /// Writes every handler's node under one Achievements root, formats it with four-space indents
    /// and CRLF line ends, encrypts the text and writes the file. FileMode.Create truncates an
    /// existing file, so each save replaces the previous snapshot; any exception is logged and
    /// reported as false.
    /// </summary>
    private void SaveDataFile(Action<bool> result) {
        try {
            XmlDocument doc = new XmlDocument();
            XmlElement xmlAchievements = doc.CreateElement("Achievements");
            doc.AppendChild(xmlAchievements);
            foreach (IAchievementHandler handler in _achievementHandlers.Values) {
                XmlNode node = handler.CreateNode(doc);
                // A handler can return null to stay out of the file.
                if (node == null) {
                    continue;
                }
                xmlAchievements.AppendChild(node);
            }
            StringBuilder stringBuilder = new StringBuilder();
            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings {
                Indent = true,
                IndentChars = "    ",
                NewLineChars = "\r\n",
                NewLineHandling = NewLineHandling.Replace
            };
            using (XmlWriter xmlTextWriter = XmlWriter.Create(stringBuilder, xmlWriterSettings)) {
                doc.Save(xmlTextWriter);
            }
            string str = stringBuilder.ToString();
            str = AESEncryptor.Encrypt(str, "AchievementData");
            byte[] data = Encoding.ASCII.GetBytes(str);
            using (FileStream fileStream = File.Open(AchievementDataFile, FileMode.Create)) {
                fileStream.Write(data, 0, data.Length);
            }
            result.UseCallback(true);
        } catch (Exception ex) {
            Debug.LogError("error in SaveDataFile\n" + ex);
            result.UseCallback(false);
        }
    }

    public void IterateHandlers()
    {
        IEnumerable<IAchievementHandler> achievements = _achievementHandlers.Values.Where(x => !x.IsArrived);
        foreach (IAchievementHandler handler in achievements)
        {
            handler.CheckArrive();
        }
    }

    /// <summary>
    /// Every event dispatcher here uses the same filter: handlers that have already arrived are
    /// skipped, so they stop receiving events.
    /// </summary>
    public void OnCriticalDeath()
    {
        IEnumerable<IAchievementHandler> achievements = _achievementHandlers.Values.Where(x => !x.IsArrived);
        foreach (IAchievementHandler handler in achievements)
        {
            handler.OnCriticalDeath();
        }
    }

    public void OnEnemyKilled(Unit killer, Unit victim, Projectile projectile)
    {
        IEnumerable<IAchievementHandler> achievements = _achievementHandlers.Values.Where(x => !x.IsArrived);
        foreach (IAchievementHandler handler in achievements)
        {
            handler.OnEnemyKilled(killer, victim, projectile);
        }
    }

    public void OnSkillOppened()
    {
        IEnumerable<IAchievementHandler> achievements = _achievementHandlers.Values.Where(x => !x.IsArrived);
        foreach (IAchievementHandler handler in achievements)
        {
            handler.OnSkillOppened();
        }
    }

    public void OnTutorialComplete()
    {
        IEnumerable<IAchievementHandler> achievements = _achievementHandlers.Values.Where(x => !x.IsArrived);
        foreach (IAchievementHandler handler in achievements)
        {
            handler.OnTutorialComplete();
        }
    }

    public void OnCharacterMissed()
    {
        IEnumerable<IAchievementHandler> achievements = _achievementHandlers.Values.Where(x => !x.IsArrived);
        foreach (IAchievementHandler handler in achievements)
        {
            handler.OnCharacterMissed();
        }
    }

    public void OnCharacterKilled()
    {
        IEnumerable<IAchievementHandler> achievements = _achievementHandlers.Values.Where(x => !x.IsArrived);
        foreach (IAchievementHandler handler in achievements)
        {
            handler.OnCharacterKilled();
        }
    }

    public void OnBreakLevelAndRestart()
    {
        IEnumerable<IAchievementHandler> achievements = _achievementHandlers.Values.Where(x => !x.IsArrived);
        foreach (IAchievementHandler handler in achievements)
        {
            handler.OnBreakLevelAndRestart();
        }
    }

    public void OnBuffStarted(AbstractBuff buff)
    {
        IEnumerable<IAchievementHandler> achievements = _achievementHandlers.Values.Where(x => !x.IsArrived);
        foreach (IAchievementHandler handler in achievements)
        {
            handler.OnBuffStarted(buff);
        }
    }

    public void OnBuffStopped(AbstractBuff buff)
    {
        IEnumerable<IAchievementHandler> achievements = _achievementHandlers.Values.Where(x => !x.IsArrived);
        foreach (IAchievementHandler handler in achievements)
        {
            handler.OnBuffStopped(buff);
        }
    }

    public void OnInstantKill(Unit victim)
    {
        IEnumerable<IAchievementHandler> achievements = _achievementHandlers.Values.Where(x => !x.IsArrived);
        foreach (IAchievementHandler handler in achievements)
        {
            handler.OnInstantKill(victim);
        }
    }

    public void OnInteractiveObjectDestoyed(IInteractiveObject interactiveObject)
    {
        IEnumerable<IAchievementHandler> achievements = _achievementHandlers.Values.Where(x => !x.IsArrived);
        foreach (IAchievementHandler handler in achievements)
        {
            handler.OnInteractiveObjectDestoyed(interactiveObject);
        }
    }

    /// <summary>
    /// An internal-network login runs the server merge and commit. A Google Play login pushes
    /// pending arrivals and saves if any were queued. Other state changes are ignored.
    /// </summary>
    public void OnNetworkStateChanged(
        SocialNetworkManager.NetworkType networkType, SocialNetworkManager.NetworkState networkState)
    {
        if (networkType == SocialNetworkManager.NetworkType.InternalNetwork &&
            networkState == SocialNetworkManager.NetworkState.LoggedIn)
        {
            CheckOutAchievements(null);
            return;
        }
        if (networkType != SocialNetworkManager.NetworkType.GooglePlay ||
            networkState != SocialNetworkManager.NetworkState.LoggedIn)
        {
            return;
        }
        SyncWithGoogle(
            res => {
                if (res) {
                    AsyncSaveState(null);
                }
            });
    }
}
