/// <summary>
/// Server request that stores a user's score on one level.
/// </summary>
public class SetLevelProgressRequest : IXmlRpcRequest
{
    public int UserId;
    public int LevelId;
    public int LevelScore;

    public XmlRpcHandler.RequestType RequestType
    {
        get
        {
            return XmlRpcHandler.RequestType.SetLevelProgress;
        }
    }

    public string XmlRequest
    {
        get
        {
            return XmlRpcHandler.GenerateMethod("SetLevelProgress", UserId, LevelId, LevelScore);
        }
    }
}
