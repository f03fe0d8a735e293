/// <summary>
/// Server request for the user id linked to a Google Play id.
/// </summary>
public class GetUserIdGPRequest : IXmlRpcRequest
{
    public string GooglePlayUserId;

    public XmlRpcHandler.RequestType RequestType
    {
        get
        {
            return XmlRpcHandler.RequestType.GetUserIdGP;
        }
    }

    public string XmlRequest
    {
        get
        {
            return XmlRpcHandler.GenerateMethod("GetUserIdGP", GooglePlayUserId);
        }
    }
}
