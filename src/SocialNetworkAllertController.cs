/*
 * Empty component: both Start and Update have no body.
 */
using UnityEngine;

public class SocialNetworkAllertController : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
