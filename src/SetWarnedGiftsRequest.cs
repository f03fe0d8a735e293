using System.Collections.Generic;

/// <summary>
/// Server request that marks gifts, by id, as shown to their receiver.
/// </summary>
public class SetWarnedGiftsRequest : IXmlRpcRequest
{
    public List<object> Gifts;

    public XmlRpcHandler.RequestType RequestType
    {
        get
        {
            return XmlRpcHandler.RequestType.SetWarnedGifts;
        }
    }

    public string XmlRequest
    {
        get
        {
            return XmlRpcHandler.GenerateMethod("SetWarnedGifts", Gifts);
        }
    }
}
