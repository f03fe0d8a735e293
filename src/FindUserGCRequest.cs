/// <summary>
/// Builds the XML-RPC call for method FindUserGC, passing UserId as its one argument, and reports
/// the matching request type.
/// </summary>
public class FindUserGCRequest : IXmlRpcRequest
{
    public int UserId;

    public XmlRpcHandler.RequestType RequestType
    {
        get
        {
            return XmlRpcHandler.RequestType.FindUserGC;
        }
    }

    public string XmlRequest
    {
        get
        {
            return XmlRpcHandler.GenerateMethod("FindUserGC", UserId);
        }
    }
}
