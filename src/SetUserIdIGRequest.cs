/// <summary>
/// Server request that links the game's own (device) id to a user.
/// </summary>
public class SetUserIdIGRequest : IXmlRpcRequest
{
    public int UserId;
    public string SocialNetworkId;

    public XmlRpcHandler.RequestType RequestType
    {
        get
        {
            return XmlRpcHandler.RequestType.SetUserIdIG;
        }
    }

    public string XmlRequest
    {
        get
        {
            return XmlRpcHandler.GenerateMethod("SetUserIdIG", UserId, SocialNetworkId);
        }
    }
}
