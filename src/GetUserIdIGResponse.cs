/// <summary>
/// Server answer to GetUserIdIG: the user id, or 0 where none is linked.
/// </summary>
public class GetUserIdIGResponse : XmlRpcResponseBase
{
    public GetUserIdIGResponse() : base(XmlRpcHandler.RequestType.GetUserIdIG)
    {
    }

    public int UserId { get; private set; }

    protected override void ReadValue(object value)
    {
        UserId = (int)value;
    }
}
