/*
 * Spins the object every frame by the time-warped particle delta, either at fixed per-axis rates
 * or at rates that swing on a sine wave with a random phase per axis. It can also scale the object
 * evenly by a curve sampled at the accumulated warped time.
 */
using UnityEngine;

public class EffectRotateAnimator : MonoBehaviour
{
	public int x = 100;
	public int y = 150;
	public int z = 200;

	public bool randomRotate = false;
	public bool animatePosition = false;
	public AnimationCurve positionByCenter = new AnimationCurve(new Keyframe(0,0), new Keyframe(1,1));
	
	private float _startTime;
	private float _time = 0f;
	float rangeX,rangeY,rangeZ;
	
	// Use this for initialization
	void Start ()
	{
		// Integer overload, so each phase is a whole number from 0 to 9.
		rangeX = Random.Range(0, 10);
		rangeY = Random.Range(0, 10);
		rangeZ = Random.Range(0, 10);
	}
   
	
	// Update is called once per frame
	void Update ()
	{
		_time+=TimeWarpContoller.Instance.ParticleEffectDeltaTime;
	
		if(randomRotate)
			UpdateRandomRotation();
		
		else
			UpdateRotation();
		
		if(animatePosition)
		{
			float time = _time - _startTime;
			
			transform.localScale = new Vector3(positionByCenter.Evaluate(time),
			                                               positionByCenter.Evaluate(time),
			                                               positionByCenter.Evaluate(time));
		}
	}

	
	void UpdateRandomRotation ()
	{
		float t = TimeWarpContoller.Instance.ParticleEffectDeltaTime;
		
		// Each axis rate swings between minus and plus its x, y or z value as the sine moves.
		transform.Rotate(t * Mathf.Sin(_time+rangeX)*x, t * Mathf.Sin(_time+rangeY)*y, t * Mathf.Sin(_time+rangeZ)*z);
	}
	
	void UpdateRotation ()
	{
		float t = TimeWarpContoller.Instance.ParticleEffectDeltaTime;
		
		// For example, a delta of 0.02 with x at 100 turns the object 2 degrees on X.
		transform.Rotate(t * x, t * y, t * z);
	}
}
