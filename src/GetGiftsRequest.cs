/// <summary>
/// Server request for the gifts a user received.
/// </summary>
public class GetGiftsRequest : IXmlRpcRequest
{
    public int UserId;

    public XmlRpcHandler.RequestType RequestType
    {
        get
        {
            return XmlRpcHandler.RequestType.GetGifts;
        }
    }

    public string XmlRequest
    {
        get
        {
            return XmlRpcHandler.GenerateMethod("GetGifts", UserId);
        }
    }
}
