/// <summary>
/// Server answer to GetLevelProgress: the score on the level, 0 where none is stored.
/// </summary>
public class GetLevelProgressResponse : XmlRpcResponseBase
{
    public GetLevelProgressResponse() : base(XmlRpcHandler.RequestType.GetLevelProgress)
    {
    }

    public int LevelScore { get; private set; }

    protected override void ReadValue(object value)
    {
        LevelScore = (int)value;
    }
}
