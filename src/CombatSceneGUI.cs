/*
 * Counts frames per second on every update. It is registered as a global event listener from Start
 * until OnDestroy, and its game event handlers do nothing. The constructor builds the GUI styles
 * that its FPS and level-name draw methods use.
 */
using UnityEngine;

public class CombatSceneGUI : MonoBehaviour, IGlobalEventsListener
{
	private readonly GUIStyle _farEnemyStyle = new GUIStyle();
	private readonly GUIStyle _nearenemyStype = new GUIStyle();
	private readonly GUIStyle _statisticsStype = new GUIStyle();
	private readonly GUIStyle _flawlessZoneStyle = new GUIStyle();
   
	private float _fps;
	private float _fpsTimer;
	private int _frameCounter;   

    public CombatSceneGUI()
    {
        _farEnemyStyle.normal.textColor = new Color(0.5f, 0.5f, 0.5f);
        _farEnemyStyle.fontSize = 50;

        _nearenemyStype.normal.textColor = Color.red;
        _nearenemyStype.fontSize = 50;

        _flawlessZoneStyle.normal.textColor = Color.blue;
        _flawlessZoneStyle.fontSize = 50;
       
        _statisticsStype.normal.textColor = Color.red;
        _statisticsStype.fontSize = 25;
    }

    private void Start()
    {
		Global.Instance.AddGlobalEventListener(this);
    }

    private void OnDestroy()
    {
		// Removal is skipped when Global no longer exists at the time this object is destroyed.
		if (Global.Instance != null)
		{
			Global.Instance.RemoveGlobalEventListener(this);
		}
    }

    private void Update()
    {
        UpdateFpsCounter();
    }

    /// <summary>
    /// Averages over windows of at least half a second and then resets both counters. For example,
    /// 30 frames in 0.52 s give an FPS of about 57.7.
    /// </summary>
    private void UpdateFpsCounter()
    {
        _frameCounter++;
        _fpsTimer += Time.deltaTime;
        if (_fpsTimer >= 0.5f)
        {
            _fps = _frameCounter / _fpsTimer;
            _fpsTimer = 0;
            _frameCounter = 0;
        }
    }

    public void OnNewGame()
    {
    }

    public void OnLevelRestart()
    {
    }

    public void OnGameOver()
    {
    }
	
    private void DrawGameStatistics()
    {
        Rect areaPos = new Rect(Screen.width / 2f + 80, 10, 150, 50);
        GUI.Box(areaPos, string.Format("FPS: {0}", _fps.ToString("00.00")), _statisticsStype);
    }

    private void DrawLevelName()
    {
        if (InGameData.Instance == null)
            return;
		
        var areaPos = new Rect((Screen.width - 300) / 2f, 10, 300, 30);
        GUILayout.BeginArea(areaPos);
            GUILayout.Box(EnemySpawner.Instance.LevelName, _statisticsStype);
        GUILayout.EndArea();
    }
}
