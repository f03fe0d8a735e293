/// <summary>
/// Server request that stores a user's score, last level and lives.
/// </summary>
public class SetProgressRequest : IXmlRpcRequest
{
    public int UserId;
    public int Score;
    public int LastLevelId;
    public int Lives;

    public XmlRpcHandler.RequestType RequestType
    {
        get
        {
            return XmlRpcHandler.RequestType.SetProgress;
        }
    }

    public string XmlRequest
    {
        get
        {
            return XmlRpcHandler.GenerateMethod("SetProgress", UserId, Score, LastLevelId, Lives);
        }
    }
}
