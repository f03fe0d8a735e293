using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Server answer to GetRangeLevelsProgress: an array of structs, a level id and its score each.
/// </summary>
public class GetRangeLevelsProgressResponse : XmlRpcResponseBase
{
    public GetRangeLevelsProgressResponse() : base(XmlRpcHandler.RequestType.GetRangeLevelsProgress)
    {
    }

    public IEnumerable<KeyValuePair<int, int>> LevelsData { get; private set; }

    protected override void ReadValue(object value)
    {
        LevelsData = ((List<object>)value).Cast<Dictionary<string, object>>()
            .Select(x => new KeyValuePair<int, int>((int)x["LevelId"], (int)x["LevelScore"])).ToList();
    }
}
