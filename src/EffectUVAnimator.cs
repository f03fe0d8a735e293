/*
 * Plays a rows-by-columns sprite sheet on the main texture by moving its UV offset fps times a
 * second, starting from the top-left cell. With loop off it stops after one pass. A positive
 * dieAfter deactivates the object after that many seconds.
 */
using UnityEngine;
using System.Collections;

class EffectUVAnimator : MonoBehaviour
{
	public int rows = 4;
	public int columns = 4;
	public float fps  = 30.0f;
	public bool  loop = true;
	
	public float dieAfter = 0;
	
	private int count;
	public int index = 0;
	
	private bool loopFin;
	void Start () {
		count = rows*columns;
		
		// UV origin is bottom-left, so the top row begins at 1 - 1/rows.
		Vector2 offset = new Vector2 (0, 1f - (1f / rows));
		Vector2 size = new Vector2 (1f / columns, 1f / rows);
		
		renderer.material.SetTextureScale("_MainTex",size);
		renderer.material.SetTextureOffset("_MainTex",offset);
	
		StartCoroutine(updateCorutine());
		
		if(dieAfter>0)
			StartCoroutine(activeTimer());
	}

	IEnumerator updateCorutine()
	{
		while(true)
		{
			UpdateFrame();
			yield return new WaitForSeconds(1.0f/fps);
			
			if(loopFin)	
				break;
		}
	}
	
	IEnumerator activeTimer()
	{
		while(true)
		{
			yield return new WaitForSeconds(dieAfter);
			gameObject.SetActive(false);
			break;
		}
	}
	
	void UpdateFrame ()
	{
		// While paused, index does not advance.
		if(Global.Instance==null || Global.Instance.GamePause)
		return;
		
		// Index 5 with 4 columns and 4 rows gives x 1.25 - 1 = 0.25 and y 0.75 - 0.25 = 0.5.
		Vector2 offset = new Vector2 (((float) index)/columns-index/columns, 1f - (1f / rows) - (index/columns)/(float) rows);
			
		index++;
		// With loop off, the coroutine exits after this last frame's wait.
		if (index >= count) {
			index=0;
			if(!loop)
			loopFin = true;
		}	
				
		renderer.material.SetTextureOffset("_MainTex",offset);
	}
}
