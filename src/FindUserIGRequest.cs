/// <summary>
/// Server request that looks up the game's own (device) id of a user.
/// </summary>
public class FindUserIGRequest : IXmlRpcRequest
{
    public int UserId;

    public XmlRpcHandler.RequestType RequestType
    {
        get
        {
            return XmlRpcHandler.RequestType.FindUserIG;
        }
    }

    public string XmlRequest
    {
        get
        {
            return XmlRpcHandler.GenerateMethod("FindUserIG", UserId);
        }
    }
}
