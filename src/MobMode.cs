/*
 * Plain mob mode that only supplies the "mob" mode name.
 */
using UnityEngine;

public class MobMode : GameModeBase<MobModeProfile>
{
    public override string ModeName
    {
        get
        {
            return "mob";
        }
    }
}
