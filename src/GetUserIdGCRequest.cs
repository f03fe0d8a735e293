/// <summary>
/// Server request for the user id linked to a Game Center id.
/// </summary>
public class GetUserIdGCRequest : IXmlRpcRequest
{
    public string GameCenterUserId;

    public XmlRpcHandler.RequestType RequestType
    {
        get
        {
            return XmlRpcHandler.RequestType.GetUserIdGC;
        }
    }

    public string XmlRequest
    {
        get
        {
            return XmlRpcHandler.GenerateMethod("GetUserIdGC", GameCenterUserId);
        }
    }
}
