/*
 * Keeps the ground tiled under the character by cloning and deleting floor tiles sideways. Every
 * tile registers in the static Floors list, but only the tile the character stands on acts. That
 * tile destroys other tiles that are no longer in support range. It clones itself one Width over
 * when the character nears its edge and no other tile is in support range.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Floor : MonoBehaviour
{
    public static readonly List<Floor> Floors = new List<Floor>();

    public float DistanceToCreate = 10;
    public float Width = 50;

    // ==========================================================================

    public bool IsInRange { get { return Mathf.Abs(transform.position.x - Global.Instance.Character.Pos.x) <= Width / 2f + DistanceToCreate; } }

    /// <summary>
    /// Example with Width 50, DistanceToCreate 10 and the tile at x 0: the character is on the tile
    /// for |x| up to 25, near its border from 15, and in support range up to 35.
    /// </summary>
    public bool IsCharacterOnBoard { get { return Mathf.Abs(transform.position.x - Global.Instance.Character.Pos.x) <= Width / 2f; } }

    public bool IsNearToBorder { get { return Mathf.Abs(transform.position.x - Global.Instance.Character.Pos.x) >= Width / 2f - DistanceToCreate; } }

    public bool IsBorderSupported
    {
        get
        {
            var disntance = Mathf.Abs(transform.position.x - Global.Instance.Character.Pos.x);
            return disntance <= Width / 2f + DistanceToCreate;
        }
    }

    // ==========================================================================

    private void Start()
    {
        Floors.Add(this);
    }

    // ==========================================================================

    private void Update()
    {
        var character = Global.Instance.Character;
        if (character == null || character.IsDead) return;

        if (!IsCharacterOnBoard) return;

        DestroyFloors();
        CreateFloor();
    }

    // ==========================================================================

    private void DestroyFloors()
    {
        // ToList takes a copy, so removing entries from Floors inside the loop doesn't disturb the
        // iteration.
        var floorsToDestroy = Floors.Where(x => (x != this) && (!x.IsBorderSupported)).ToList();
        for (var i = 0; i < floorsToDestroy.Count(); ++i)
        {
            Destroy(floorsToDestroy[i].gameObject);
            Floors.Remove(floorsToDestroy[i]);
        }
    }

    // ==========================================================================

    private void CreateFloor()
    {
        if (!IsNearToBorder) return;

        if (Floors.Where(x => x != this).Any(x => x.IsBorderSupported)) return;

        var rightDirection = Global.Instance.Character.Pos.x > transform.position.x;

        var positionX = rightDirection ? transform.position.x + Width : transform.position.x - Width;
        var newPosition = new Vector3(positionX, transform.position.y, transform.position.z);

        // The clone carries this component and adds itself to Floors in its own Start.
        Instantiate(gameObject, newPosition, Quaternion.identity);
    }

    // ==========================================================================

    private void OnDestroy()
    {        
        Floors.Remove(this);
    }   
}
