/// <summary>
/// Server request that links a Game Center id to a user.
/// </summary>
public class SetUserIdGCRequest : IXmlRpcRequest
{
    public int UserId;
    public string SocialNetworkId;

    public XmlRpcHandler.RequestType RequestType
    {
        get
        {
            return XmlRpcHandler.RequestType.SetUserIdGC;
        }
    }

    public string XmlRequest
    {
        get
        {
            return XmlRpcHandler.GenerateMethod("SetUserIdGC", UserId, SocialNetworkId);
        }
    }
}
