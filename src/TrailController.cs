/*
 * Each time it is enabled, copies the speed field into the Animator's Speed integer.
 */
using UnityEngine;

public class TrailController : MonoBehaviour {

	protected Animator animator;
	public int speed;

	void OnEnable ()
	{
		animator = GetComponent<Animator>();
		animator.SetInteger("Speed", speed);
	}
}
