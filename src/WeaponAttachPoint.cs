/*
 * Marks a transform as a hand or spine attach point, optionally the default one, listing the
 * weapon profiles it accepts.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponAttachPoint : MonoBehaviour
{
    public enum PointTypeEnum
    {
        Hand,
        Spine
    }

    public PointTypeEnum PointType;
    public bool Default;
    public List<WeaponProfile> WeaponTypes = new List<WeaponProfile>();
}
