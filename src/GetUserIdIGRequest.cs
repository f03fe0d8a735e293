/// <summary>
/// Server request for the user id that belongs to the game's own (device) id.
/// </summary>
public class GetUserIdIGRequest : IXmlRpcRequest
{
    public string InternalUserId;

    public XmlRpcHandler.RequestType RequestType
    {
        get
        {
            return XmlRpcHandler.RequestType.GetUserIdIG;
        }
    }

    public string XmlRequest
    {
        get
        {
            return XmlRpcHandler.GenerateMethod("GetUserIdIG", InternalUserId);
        }
    }
}
