/// <summary>
/// Server request that links a Facebook id to a user.
/// </summary>
public class SetUserIdFBRequest : IXmlRpcRequest
{
    public int UserId;
    public string SocialNetworkId;

    public XmlRpcHandler.RequestType RequestType
    {
        get
        {
            return XmlRpcHandler.RequestType.SetUserIdFB;
        }
    }

    public string XmlRequest
    {
        get
        {
            return XmlRpcHandler.GenerateMethod("SetUserIdFB", UserId, SocialNetworkId);
        }
    }
}
