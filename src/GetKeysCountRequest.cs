/// <summary>
/// Server request for a user's keys.
/// </summary>
public class GetKeysCountRequest : IXmlRpcRequest
{
    public int UserId;

    public XmlRpcHandler.RequestType RequestType
    {
        get
        {
            return XmlRpcHandler.RequestType.GetKeysCount;
        }
    }

    public string XmlRequest
    {
        get
        {
            return XmlRpcHandler.GenerateMethod("GetKeysCount", UserId);
        }
    }
}
