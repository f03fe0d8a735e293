/*
 * Each time it is enabled, copies the death field into the Animator's Death integer.
 */
using UnityEngine;

public class DeathController : MonoBehaviour {

	protected Animator animator;
	public int death;

	void OnEnable ()
	{
		animator = GetComponent<Animator>();
		animator.SetInteger("Death", death);
	}

}
