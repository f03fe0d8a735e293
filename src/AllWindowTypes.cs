/// <summary>
/// Holds the Window enum: RestartGame is 0, GameModeTuner 1 and LevelComplete 2.
/// </summary>
public static class AllWindowTypes
{
	public enum Window
	{
		RestartGame = 0,
		GameModeTuner,
		LevelComplete,
	}
}
