/// <summary>
/// Server request for a user's score on one level.
/// </summary>
public class GetLevelProgressRequest : IXmlRpcRequest
{
    public int UserId;
    public int LevelId;

    public XmlRpcHandler.RequestType RequestType
    {
        get
        {
            return XmlRpcHandler.RequestType.GetLevelProgress;
        }
    }

    public string XmlRequest
    {
        get
        {
            return XmlRpcHandler.GenerateMethod("GetLevelProgress", UserId, LevelId);
        }
    }
}
