/// <summary>
/// Declares one callback, OnBuffComplete, with no arguments and no result.
/// </summary>
public interface IBuffStarter
{
	void OnBuffComplete();
}
