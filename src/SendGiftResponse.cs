/// <summary>
/// Server answer to SendGift: success or an error.
/// </summary>
public class SendGiftResponse : XmlRpcResponseBase
{
    public SendGiftResponse() : base(XmlRpcHandler.RequestType.SendGift)
    {
    }
}
