/// <summary>
/// Server answer to SetSkills: success or an error.
/// </summary>
public class SetSkillsResponse : XmlRpcResponseBase
{
    public SetSkillsResponse() : base(XmlRpcHandler.RequestType.SetSkills)
    {
    }
}
