/// <summary>
/// Server request for the user id linked to a Facebook id.
/// </summary>
public class GetUserIdFBRequest : IXmlRpcRequest
{
    public string FacebookUserId;

    public XmlRpcHandler.RequestType RequestType
    {
        get
        {
            return XmlRpcHandler.RequestType.GetUserIdFB;
        }
    }

    public string XmlRequest
    {
        get
        {
            return XmlRpcHandler.GenerateMethod("GetUserIdFB", FacebookUserId);
        }
    }
}
