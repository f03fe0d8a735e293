/// <summary>
/// Server request that links a Google Play id to a user.
/// </summary>
public class SetUserIdGPRequest : IXmlRpcRequest
{
    public int UserId;
    public string SocialNetworkId;

    public XmlRpcHandler.RequestType RequestType
    {
        get
        {
            return XmlRpcHandler.RequestType.SetUserIdGP;
        }
    }

    public string XmlRequest
    {
        get
        {
            return XmlRpcHandler.GenerateMethod("SetUserIdGP", UserId, SocialNetworkId);
        }
    }
}
