/// <summary>
/// Server answer to Migration: success or an error.
/// </summary>
public class MigrationResponse : XmlRpcResponseBase
{
    public MigrationResponse() : base(XmlRpcHandler.RequestType.Migration)
    {
    }
}
