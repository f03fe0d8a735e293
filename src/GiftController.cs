/*
 * Keeps the current player's received and sent gifts in memory, syncing them with the server
 * through XmlRpcHandler requests and reporting outcomes through bool callbacks. InitGiftsData
 * chains CheckoutGifts and then CheckoutSentGifts, and each drops the matching local entries
 * before adding the server's list. MarkNonWarnedGifts marks received gifts as warned and adds
 * their lives to LiveController. CheckSentGifts uses the sent list to decide whether another gift
 * of a type may go to a receiver. SendGifts records each send the server accepted.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using JetBrains.Annotations;

using UnityEngine;

public class Gift
{
    /// <summary>
    /// Explicit values because the constructor below casts the server's number straight to this
    /// enum.
    /// </summary>
    public enum GiftType
    {
        Live = 1,
        Key = 2,
    }

    /// <summary>
    /// Built from a received-gift record; the only constructor that sets Id and IsWarned.
    /// </summary>
    public Gift(int playerId, GetGiftsResponse.GiftInfo giftInfo)
    {
        Id = giftInfo.GiftId;
        ReceiverId = playerId;
        Type = (GiftType) giftInfo.GiftType;
        IsWarned = giftInfo.IsWarned;
        SenderId = giftInfo.SenderId;
        SentDate = giftInfo.SentDate;
    }

    /// <summary>
    /// Built from a sent-gift record; Id stays 0 and IsWarned false.
    /// </summary>
    public Gift(int senderId, GetLastSentGiftsResponse.GiftInfo giftInfo)
    {
        SenderId = senderId;
        ReceiverId = giftInfo.ReceiverId;
        SentDate = giftInfo.SentDate;
        Type = giftInfo.GiftType;
    }

    /// <summary>
    /// Local record that SendGifts creates for each accepted send.
    /// </summary>
    public Gift(int senderId, int receiverId, GiftType type, DateTime sentDate)
    {
        SenderId = senderId;
        ReceiverId = receiverId;
        Type = type;
        SentDate = sentDate;
    }

    /// <summary>
    /// MarkNonWarnedGifts sends these ids to the server.
    /// </summary>
    public int Id { get; private set; }
    public GiftType Type { get; private set; }
    public bool IsWarned { get; set; }
    public int SenderId { get; private set; }
    public int ReceiverId { get; private set; }
    public DateTime SentDate { get; private set; }
}

public class GiftController : MonoBehaviour
{
    public static GiftController Instance { get; private set; }
    public int ExtraLives { get; private set; }
    /// <summary>
    /// Received gifts; removal and counting filter by receiver, so entries for other players are
    /// left alone.
    /// </summary>
    private readonly List<Gift> _gifts = new List<Gift>();
    private readonly List<Gift> _sentGifts = new List<Gift>();
    public List<Gift> Gifts { get { return _gifts; } }
    public List<Gift> SentGifts { get { return _sentGifts; } }

    public bool HasNewGifts
    {
        get
        {
            var player = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer;
            if (player == null || player.InternalNetworkId == 0)
            {
                return false;
            }
            // True while any gift to the current player has not been warned yet.
            return Gifts.Any(x => x.ReceiverId == player.InternalNetworkId && x.IsWarned == false);
        }
    }

    public IEnumerable<Gift> NotWarnedGifts
    {
        get
        {
            var player = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer;
            if (player == null || player.InternalNetworkId == 0)
            {
                return Enumerable.Empty<Gift>();
            }
            return Gifts.Where(x => x.ReceiverId == player.InternalNetworkId && x.IsWarned == false);
        }
    }

    [UsedImplicitly]
    private void Awake()
    {
        Instance = this;
    }

    [UsedImplicitly]
    private void OnDestroy()
    {
        // Clears only its own registration, so destroying a replaced controller leaves the newer
        // Instance set.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public static void Init(GameObject parent)
    {
        if (Instance == null)
        {
            Instance = parent.GetComponent<GiftController>();
            // AddComponent runs Awake, which also sets Instance.
            if (Instance == null) Instance = parent.AddComponent<GiftController>();
        }
    }

    public void CheckoutGifts(int playerId, Action<bool> result)
    {
        // Reset first so it stays 0 after a failed request until RecalcExtraLives runs.
        ExtraLives = 0;
        var player = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer;
        if (player == null || player.InternalNetworkId == 0)
        {
            result.UseCallback(false);
            return;
        }

        // Removed before the request, so a failed request leaves no received gifts for the player.
        Gifts.RemoveAll(x => x.ReceiverId == player.InternalNetworkId);
        XmlRpcHandler.SendRequest(new GetGiftsRequest{UserId = player.InternalNetworkId}, info =>
        {
            var response = info.Response as GetGiftsResponse;
            if (info.NoErrors && response != null)
            {
                Gifts.AddRange(response.Gifts.Select(x => new Gift(player.InternalNetworkId, x)));
                RecalcExtraLives();
                result.UseCallback(true);
            }
            else
            {
                result.UseCallback(false);
            }
        });
    }

    public void MarkNonWarnedGifts(Action<bool> result = null)
    {
        var player = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer;
        if (player == null || player.InternalNetworkId == 0)
        {
            return;
        }

        MarkNonWarnedGifts(player.InternalNetworkId, result);
    }

    public void MarkNonWarnedGifts(int playerId, Action<bool> result)
    {
        if (playerId == 0)
        {
            result.UseCallback(false);
            return;
        }

        var notWarnedGifts = NotWarnedGifts;
        // ToList takes a snapshot, so marking gifts below does not change the list being sent and
        // counted.
        var gifts = notWarnedGifts == null ? null : notWarnedGifts.ToList();
        if (gifts == null || gifts.Any() == false)
        {
            result.UseCallback(true);
            return;
        }

        // Ids are boxed to objects for the request's list.
        var ids = gifts.Select(x => x.Id).ToList().Cast<object>().ToList();
        // The callback waits for the server, but the lives and local marking below happen at once
        // whatever the reply.
        XmlRpcHandler.SendRequest(new SetWarnedGiftsRequest { Gifts = ids }, info => result.UseCallback(info.NoErrors));

        // The lives among them reach the player's lives once, as the player is told of them.
        LiveController.Instance.AddExtraLives(gifts.Count(x => x.Type == Gift.GiftType.Live));

        // Once marked, NotWarnedGifts skips these gifts, so a second call adds no more lives.
        foreach (var gift in gifts)
        {
            gift.IsWarned = true;
        }
    }

    public void CheckoutSentGifts(int playerId, Action<bool> result)
    {
        if (playerId == 0)
        {
            result.UseCallback(false);
            return;
        }

        // Only this sender's entries are replaced; a failed request leaves none for them.
        SentGifts.RemoveAll(x => x.SenderId == playerId);
        XmlRpcHandler.SendRequest(new GetLastSentGiftsRequest { UserId = playerId }, info =>
        {
            var response = info.Response as GetLastSentGiftsResponse;
            if (info.NoErrors && response != null)
            {
                SentGifts.AddRange(response.SentGifts.Select(x => new Gift(playerId, x)));
                result.UseCallback(true);
            }
            else
            {
                result.UseCallback(false);
            }
        });
    }

    public void InitGiftsData(Action<bool> result)
    {
        var player = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer;
        if (player == null || player.InternalNetworkId == 0)
        {
            result.UseCallback(false);
            return;
        }

        // The sent gifts are fetched even if the first step fails; the result is true only when
        // both succeed.
        CheckoutGifts(player.InternalNetworkId, res1 => CheckoutSentGifts(player.InternalNetworkId, res2 =>
                                                                    result.UseCallback(res1 && res2)));
    }

    public bool CheckSentGifts(int receiverId, Gift.GiftType giftType)
    {
        var gifts = SentGifts.Where(x => x.ReceiverId == receiverId && x.Type == giftType);
        switch (giftType)
        {
            case Gift.GiftType.Key:
                // A key goes to each receiver at most once among the recorded sent gifts.
                return !gifts.Any();
            case Gift.GiftType.Live:
                // TimeSpan.Days counts whole days, so a life sent 23 hours ago (0 days) blocks
                // another, and one sent 25 hours ago (1 day) does not.
                return !gifts.Any(x => (UnbiasedTime.UtcNow - x.SentDate).Days < 1);
            default:
                return false;
        }
    }

    public void SendGifts(IEnumerable<int> receivers, Gift.GiftType giftType, Action<bool> result)
    {
        var player = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer;
        if (player == null || player.InternalNetworkId == 0)
        {
            result.UseCallback(false);
            return;
        }

        XmlRpcHandler.SendRequest(
            new SendGiftsRequest {SenderId = player.InternalNetworkId, GiftType = giftType, ReceiverIds = receivers.Select(x => x as object)},
            info =>
                {
                    var response = info.Response as SendGiftsResponse;
                    if (info.NoErrors && response != null)
                    {
                        // Only receivers the server accepted are recorded, stamped with the local
                        // unbiased time.
                        foreach (var kvp in response.SendResults.Where(x => x.Value))
                        {
                            var newGift = new Gift(player.InternalNetworkId, kvp.Key, giftType, UnbiasedTime.UtcNow);
                            SentGifts.Add(newGift);
                        }
                        // True only when every send succeeded; an empty result set also gives
                        // true.
                        result.UseCallback(response.SendResults.Values.All(x => x));
                    }
                    else
                    {
                        result.UseCallback(false);
                    }
                });
    }

    public void RecalcExtraLives()
    {
        ExtraLives = 0;
        var player = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer;
        if (player == null || player.InternalNetworkId == 0)
        {
            return;
        }

        // Counts every life gift to the current player, warned or not.
        ExtraLives = Gifts.Sum(x => x.ReceiverId == player.InternalNetworkId && x.Type == Gift.GiftType.Live ? 1 : 0);
    }

    public void UseExtraLive(Action<bool> result)
    {
    }
}
