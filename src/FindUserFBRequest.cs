/// <summary>
/// Builds the XML-RPC call for method FindUserFB, passing UserId as its one argument, and reports
/// the matching request type.
/// </summary>
public class FindUserFBRequest : IXmlRpcRequest
{
    public int UserId;

    public XmlRpcHandler.RequestType RequestType
    {
        get
        {
            return XmlRpcHandler.RequestType.FindUserFB;
        }
    }

    public string XmlRequest
    {
        get
        {
            return XmlRpcHandler.GenerateMethod("FindUserFB", UserId);
        }
    }
}
