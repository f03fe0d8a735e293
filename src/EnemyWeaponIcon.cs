/*
 * Holds one SpriteRenderer reference for an enemy weapon icon, with no logic.
 */
using UnityEngine;

public class EnemyWeaponIcon : MonoBehaviour
{
    public SpriteRenderer Icon;
}
