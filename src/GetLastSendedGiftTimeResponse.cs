/// <summary>
/// Server answer to GetLastSendedGiftTime; nothing in it is read.
/// </summary>
public class GetLastSendedGiftTimeResponse : XmlRpcResponseBase
{
    public GetLastSendedGiftTimeResponse() : base(XmlRpcHandler.RequestType.GetLastSendedGiftTime)
    {
    }
}
