/*
 * A data asset of score amounts for normal and flawless hits, unarmed or with a weapon, plus a
 * flawless-hit count and a comment text.
 */
using UnityEngine;

public class ScoringProfile : ScriptableObject
{
    public int NormalUnarmedScoreCount = 30;
    public int NormalWeaponScoreCount = 40;
    public int FlawlessUnarmedScoreCount = 60;
    public int FlawlessWeaponScoreCount = 80;
    public int FlawlessHitsToNextLevel = 5;
    public string Comment = "Great!";
}
