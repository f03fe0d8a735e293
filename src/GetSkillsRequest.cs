/// <summary>
/// Server request for a user's opened skills.
/// </summary>
public class GetSkillsRequest : IXmlRpcRequest
{
    public int UserId;

    public XmlRpcHandler.RequestType RequestType
    {
        get
        {
            return XmlRpcHandler.RequestType.GetSkills;
        }
    }

    public string XmlRequest
    {
        get
        {
            return XmlRpcHandler.GenerateMethod("GetSkills", UserId);
        }
    }
}
