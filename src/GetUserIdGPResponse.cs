/// <summary>
/// Server answer to GetUserIdGP: the user id, or 0 where none is linked.
/// </summary>
public class GetUserIdGPResponse : XmlRpcResponseBase
{
    public GetUserIdGPResponse() : base(XmlRpcHandler.RequestType.GetUserIdGP)
    {
    }

    public int UserId { get; private set; }

    protected override void ReadValue(object value)
    {
        UserId = (int)value;
    }
}
