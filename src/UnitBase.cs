/*
 * Abstract base for units. It provides a position accessor guarded against destroyed objects, a
 * left/right side type with an Orientation property, and a test for which side a target lies on.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public abstract class UnitBase : MonoBehaviour
{
    #region Pos
    public Vector3 Pos
    {
        get
        {
            // Unity's overloaded == treats destroyed objects as null. Such calls are logged with a
            // stack trace instead of throwing, and reads return zero.
            if (this == null)
            {
                Debug.LogError("Getting position of unit == null" + "\n" + new StackTrace());
                return Vector3.zero;
            }
            return transform.position;
        }
        set
        {
            if (this == null)
            {
                Debug.LogError("Setting position of unit == null" + "\n" + new StackTrace());
                return;
            }
            transform.position = value;
        }
    }
    #endregion

    public enum Side
    {
        Left,
        Right
    }

    public Side Orientation { get; protected set; }
    public Side GetOrientationTo(ISceneObject target)
    {
        if (target == null)
        {
            Debug.LogError("UnitBase.GetOrientationTo(null)");
            return Side.Left;
        }
        // A target at the same x counts as Right because the test is >= 0.
        return target.Pos.x - Pos.x >= 0f ? Side.Right : Side.Left;
    }
}
