/// <summary>
/// Server answer to FindUserFB: the user's Facebook id, or an empty string.
/// </summary>
public class FindUserFBResponse : XmlRpcResponseBase
{
    public FindUserFBResponse() : base(XmlRpcHandler.RequestType.FindUserFB)
    {
    }

    public string FacebookUserId { get; private set; }

    protected override void ReadValue(object value)
    {
        FacebookUserId = (string)value;
    }
}
