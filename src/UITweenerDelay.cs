/*
 * Plays the tweeners in this object's tree (inactive ones included) that match TweenGroup, then
 * after two frames and 0.1 s re-enables and plays them forward again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UITweenerDelay : MonoBehaviour 
{
    public int TweenGroup;

    IEnumerator Start()
    {
        var tweeners = GetComponentsInChildren<UITweener>(true)
            .Where(t => t.tweenGroup == TweenGroup)
            .ToList();

        foreach (UITweener tw in tweeners) 
        {
            tw.PlayForward();
        }

        yield return null;
        yield return null;
        yield return new WaitForSeconds(0.1f);
        
        foreach (UITweener tw in tweeners) 
        {
            tw.enabled = true;
            tw.PlayForward();
        }
    }
}
