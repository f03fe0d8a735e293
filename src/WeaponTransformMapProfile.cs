/*
 * Pairs transform names on an owner with transform names on a weapon, as a list of LinkPair
 * entries matched by string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WeaponTransformMapProfile : ScriptableObject
{
    [Serializable]
    public class LinkPair
    {
        public string OwnerTransformName;
        public string WeaponTransformName;
    }

    public List<LinkPair> LinkInfo = new List<LinkPair>();
}
