/// <summary>
/// Server answer to GetKeysCount: the user's keys.
/// </summary>
public class GetKeysCountResponse : XmlRpcResponseBase
{
    public GetKeysCountResponse() : base(XmlRpcHandler.RequestType.GetKeysCount)
    {
    }

    public int KeysCount { get; private set; }

    protected override void ReadValue(object value)
    {
        KeysCount = (int)value;
    }
}
