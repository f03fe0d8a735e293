using System.Collections.Generic;

/// <summary>
/// Server request that sends one gift to each receiver.
/// </summary>
public class SendGiftsRequest : IXmlRpcRequest
{
    public int SenderId;
    public Gift.GiftType GiftType;
    public IEnumerable<object> ReceiverIds;

    public XmlRpcHandler.RequestType RequestType
    {
        get
        {
            return XmlRpcHandler.RequestType.SendGifts;
        }
    }

    public string XmlRequest
    {
        get
        {
            // GenerateMethod has no mapping for an enum, so the type goes as its number.
            return XmlRpcHandler.GenerateMethod("SendGifts", SenderId, (int)GiftType, ReceiverIds);
        }
    }
}
