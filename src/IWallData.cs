/// <summary>
/// What a post to a social network wall carries.
/// </summary>
public interface IWallData
{
}
