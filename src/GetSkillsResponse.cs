using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Server answer to GetSkills: an array of the opened skills' names.
/// </summary>
public class GetSkillsResponse : XmlRpcResponseBase
{
    public GetSkillsResponse() : base(XmlRpcHandler.RequestType.GetSkills)
    {
    }

    public IEnumerable<string> Skills { get; private set; }

    protected override void ReadValue(object value)
    {
        Skills = ((List<object>)value).Cast<string>().ToList();
    }
}
