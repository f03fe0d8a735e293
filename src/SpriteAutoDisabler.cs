/*
 * After a 0.5 s delay, each LateUpdate in which the camera has moved at least 1 unit enables the
 * UIRect only within 0.7 screen widths horizontally of the main menu camera. Beyond three times
 * that range, checks pause for 0.3 s.
 */
using UnityEngine;

public class SpriteAutoDisabler : MonoBehaviour 
{
	private UIRect _rect;
	private float _timer;
	private Vector3 _oldCamPos;

	void Start () 
	{
		_rect = GetComponent<UIRect>();		
		_timer = 0.5f;
	}

	void LateUpdate()
	{
		if(_timer > 0)
		{
			_timer -= Time.deltaTime;
			return;
		}

		var camPos = MainMenuCameraController.Instance.Pos;

		if((_oldCamPos-camPos).sqrMagnitude < 1)
			return;

		_oldCamPos = camPos;
		var pos = transform.position;
		var dist = MainMenuCameraController.Instance.ScreenWidth*0.7f;
		_rect.enabled = Mathf.Abs(pos.x-camPos.x) < dist;

		if(Mathf.Abs(pos.x-camPos.x) > dist*3)
		{
			_timer = 0.3f;
		}
	}
}
