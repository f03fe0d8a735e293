/// <summary>
/// Scene object that is removed with the interactive objects; it is sent "CallDestroy" first.
/// </summary>
public interface IAutoDestroyedObject
{
}
