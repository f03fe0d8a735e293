/*
 * A data asset describing a skill: ids, a kill count, a BuffProfile, an icon given both as a name
 * and as a sprite, and keys for name and description.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;

public class SkillProfile : ScriptableObject
{
	public int KillCount;
    public int ServerId;
    public int OpenOrderId;
    public BuffProfile Buff;
	public string IconName;
	public Sprite IconSprite;
    public String NameKey;
    public string DescriptionKey;
}
