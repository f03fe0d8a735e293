/// <summary>
/// A buff as the holder of a material event.
/// </summary>
public interface IBuff2
{
}
