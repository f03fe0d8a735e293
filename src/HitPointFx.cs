/*
 * At Start, registers with the Unit on its root object. On each hurt of its configured type, it
 * passes the hit effect list and then the blood effect list to StartRandomFrom.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class HitPointFx : MonoBehaviour
{
    public Unit.HurtType HurtType;
    public List<ParticleSystem> BloodEffetcs = new List<ParticleSystem>();
    public List<ParticleSystem> HitEffetcs = new List<ParticleSystem>();

    private Unit _parent;

    private void Awake()
    {
    }

    private void Start()
    {
        // Without a Unit on the root object, this hit point never registers.
        _parent = transform.root.gameObject.GetComponent<Unit>();
        if (_parent == null)
            return;

        _parent.AddHitPoint(this);
    }

    public void OnHurt(Unit.HurtType hurtType)
    {
        if (hurtType != HurtType)
            return;

        StartRandomFrom(HitEffetcs);
        StartRandomFrom(BloodEffetcs);
    }

    private void StartRandomFrom(IList<ParticleSystem> psEffects)
    {
   
    }
}
