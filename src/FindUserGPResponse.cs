/// <summary>
/// Server answer to FindUserGP: the user's Google Play id, or an empty string.
/// </summary>
public class FindUserGPResponse : XmlRpcResponseBase
{
    public FindUserGPResponse() : base(XmlRpcHandler.RequestType.FindUserGP)
    {
    }

    public string GooglePlayUserId { get; private set; }

    protected override void ReadValue(object value)
    {
        GooglePlayUserId = (string)value;
    }
}
