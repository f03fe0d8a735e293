/// <summary>
/// Server request for a user's last level and keys.
/// </summary>
public class GetProgressRequest : IXmlRpcRequest
{
    public int UserId;

    public XmlRpcHandler.RequestType RequestType
    {
        get
        {
            return XmlRpcHandler.RequestType.GetProgress;
        }
    }

    public string XmlRequest
    {
        get
        {
            return XmlRpcHandler.GenerateMethod("GetProgress", UserId);
        }
    }
}
