/// <summary>
/// Profile asset that a scene object is set up from (InitProfile).
/// </summary>
public interface IObjectProfile
{
}
