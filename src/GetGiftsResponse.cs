using System;

/// <summary>
/// Server answer to GetGifts: an array of the gifts the user received, each a struct with the
/// fields of GiftInfo. No caller reads the array, so it is not kept.
/// </summary>
public class GetGiftsResponse : XmlRpcResponseBase
{
    public class GiftInfo
    {
        public int GiftId;
        public int GiftType;
        public bool IsWarned;
        public int SenderId;
        public DateTime SentDate;
    }

    public GetGiftsResponse() : base(XmlRpcHandler.RequestType.GetGifts)
    {
    }
}
