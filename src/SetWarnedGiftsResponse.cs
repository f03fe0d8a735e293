/// <summary>
/// Server answer to SetWarnedGifts: success or an error.
/// </summary>
public class SetWarnedGiftsResponse : XmlRpcResponseBase
{
    public SetWarnedGiftsResponse() : base(XmlRpcHandler.RequestType.SetWarnedGifts)
    {
    }
}
