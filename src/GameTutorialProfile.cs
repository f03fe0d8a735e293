using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A level's tutorial: its notes in the order they run.
/// </summary>
public class GameTutorialProfile : ScriptableObject
{
    [Serializable]
    public class NoteConfig
    {
        public GameTuturialController.NoteType NoteType;
        public float AppearTime;
        public float HoldDuration;
        public bool LockInput;
        public bool LockGame;
        public bool highlightHitRange;
        public bool NextHitCritical;
        public string MessageKey;
    }

    public List<NoteConfig> Notes = new List<NoteConfig>();
}
