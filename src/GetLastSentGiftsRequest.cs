/// <summary>
/// Server request for the gifts a user sent.
/// </summary>
public class GetLastSentGiftsRequest : IXmlRpcRequest
{
    public int UserId;

    public XmlRpcHandler.RequestType RequestType
    {
        get
        {
            return XmlRpcHandler.RequestType.GetLastSentGifts;
        }
    }

    public string XmlRequest
    {
        get
        {
            return XmlRpcHandler.GenerateMethod("GetLastSentGifts", UserId);
        }
    }
}
