/// <summary>
/// Server answer to GetUserIdFB: the user id, or 0 where none is linked.
/// </summary>
public class GetUserIdFBResponse : XmlRpcResponseBase
{
    public GetUserIdFBResponse() : base(XmlRpcHandler.RequestType.GetUserIdFB)
    {
    }

    public int UserId { get; private set; }

    protected override void ReadValue(object value)
    {
        UserId = (int)value;
    }
}
