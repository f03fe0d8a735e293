using System.Collections.Generic;

/// <summary>
/// Server request that adds skills to a user's opened skills.
/// </summary>
public class SetSkillsRequest : IXmlRpcRequest
{
    public int UserId;
    public IEnumerable<object> Skills;

    public XmlRpcHandler.RequestType RequestType
    {
        get
        {
            return XmlRpcHandler.RequestType.SetSkills;
        }
    }

    public string XmlRequest
    {
        get
        {
            return XmlRpcHandler.GenerateMethod("SetSkills", UserId, Skills);
        }
    }
}
