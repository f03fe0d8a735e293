/*
 * Reparents named weapon transforms onto named transforms in the owner's hierarchy, as listed by a
 * WeaponTransformMapProfile, once on Start, and zeroes their local pose. Linked transforms leave
 * the weapon's hierarchy, so OnDestroy destroys them explicitly.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WeaponTransformLinker : MonoBehaviour
{
    public WeaponTransformMapProfile TransformMapProfile;
    public GameObject Owner;

    readonly List<Transform> _linkedTransforms = new List<Transform>();

    private void Start()
    {
        LinkTransforms();
    }

    private void LinkTransforms()
    {

        if (TransformMapProfile == null)
        {
            return;
        }

        foreach (var linkInfo in TransformMapProfile.LinkInfo)
        {
            LinkTransforms(linkInfo);
        }
    }

    void OnDestroy()
    {
        for (int i = 0; i < _linkedTransforms.Count; i++)
        {
            Destroy(_linkedTransforms[i].gameObject);
        }
    }

    private void LinkTransforms(WeaponTransformMapProfile.LinkPair linkPair)
    {

        var ownerTransform = transform.root.FindChild(linkPair.OwnerTransformName);
        // FindChild with a plain name checks only direct children. The weapon part is searched in
        // the weapon, then under the root, then inside transforms already linked, because earlier
        // links may have moved its parent out.
        var weaponTransform = transform.FindChild(linkPair.WeaponTransformName) ?? transform.root.FindChild(linkPair.WeaponTransformName);

        if (weaponTransform == null)
        {
            var trans = _linkedTransforms.Select(linkedTransform => linkedTransform.FindChild(linkPair.WeaponTransformName)).Where(t => t != null);
            foreach (var tran in trans)
            {
                weaponTransform = tran;
                break;
            }
        }

        // A pair is skipped when either side is missing or the transform is already linked, so
        // repeated entries link only once.
        if (ownerTransform == null || weaponTransform == null || _linkedTransforms.Contains(weaponTransform))
        {
            return;
        }
        weaponTransform.parent = ownerTransform;
        weaponTransform.localPosition = Vector3.zero;
        weaponTransform.localRotation = Quaternion.identity;
        _linkedTransforms.Add(weaponTransform);
    }


}
