/*
 * Flashes an open and a closed hand image over a weapon while the player's character is in range
 * of it. The two images alternate every ChangeInterval seconds of time-warp delta time, starting
 * with the open hand because the timer begins at zero. Init supplies the weapon, and the object
 * destroys itself once any required reference is missing.
 */
using UnityEngine;

public class GrabbingHand : MonoBehaviour
{
    public GameObject OpenHand;
    public GameObject ClosedHand;
    public float ChangeInterval = 0.5f;
    private float _timer;
    private bool _isOpen;

    private Weapon _weapon;

    private void Update()
    {
        if (OpenHand == null || ClosedHand == null || _weapon == null)
        {
            Destroy(gameObject);
            return;
        }

        if (Global.Instance.Character == null || !Global.Instance.Character.IsInRange(_weapon))
        {
            OpenHand.SetActive(false);
            ClosedHand.SetActive(false);
            return;
        }

        _timer -= TimeWarpContoller.Instance.ParticleEffectDeltaTime;
        if (_timer <= 0)
        {
            _isOpen = !_isOpen;
            _timer = ChangeInterval;
            OpenHand.SetActive(_isOpen);
            ClosedHand.SetActive(!_isOpen);
        }
    }

    public void Init(Weapon weapon)
    {
        _weapon = weapon;
    }
}
