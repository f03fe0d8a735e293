/// <summary>
/// Server answer to FindUserIG: the user's own (device) id, or an empty string.
/// </summary>
public class FindUserIGResponse : XmlRpcResponseBase
{
    public FindUserIGResponse() : base(XmlRpcHandler.RequestType.FindUserIG)
    {
    }

    public string InternalUserId { get; private set; }

    protected override void ReadValue(object value)
    {
        InternalUserId = (string)value;
    }
}
