/*
 * Defines one combo as an ordered list of left or right hit actions, plus a Time value and a buff
 * asset.
 */
using UnityEngine;

using System.Collections.Generic;
using System;

public class ComboProfile : ScriptableObject {
    [System.Serializable]
    public class ComboAction {
        public enum ActionType {
            LeftHit,
            RightHit,
        }

        public ActionType Action;
    }

    /// <summary>
    /// Guid.NewGuid runs in the field initializer, so each constructed instance gets a fresh value.
    /// </summary>
    public Guid Id = Guid.NewGuid();
    public BuffProfile Buff;
    public float Time;   
    public List<ComboAction> ComboActions = new List<ComboAction>();
}
