/*
 * Holds a Facebook friend's profile and fetches the server-side user id, avatar and per-level
 * scores on demand. Each fetch reports through a callback. The avatar and level scores are cached
 * on this object after the first answer, so later calls are answered without a request.
 * GetLevelScore relies on InternalNetworkId, which only SyncProfile sets, so SyncProfile must
 * succeed first or every uncached score comes back as 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FacebookFriend : IFriendProfile
{
    private bool _isAvatarDownloading;
    private readonly Dictionary<int, int> _levelScores = new Dictionary<int, int>();
    /// <summary>
    /// Callbacks waiting on the single avatar download in progress; the list is cleared once that
    /// download answers.
    /// </summary>
    private readonly LinkedList<Action<Texture2D>> _downloadAvetarResponses = new LinkedList<Action<Texture2D>>();

    public FacebookFriend(string facebookId, string name, string pictureUrl)
    {
        SocialNetworkId = facebookId;
        Name = name;
        PictureUrl = pictureUrl;
    }

    public string SocialNetworkId { get; private set; }

    public int InternalNetworkId { get; private set; }

    public string Name { get; private set; }

    public Texture2D ProfileImage { get; private set; }

    public string PictureUrl { get; private set; }

    public List<IIncomeGameMessage> IncomeMessagess { get; private set; }

    public int Score
    {
        get;
        private set;
    }

    public int LastLevelId { get; private set; }

    public void SyncProfile(Action<bool> result)
    {
        if (string.IsNullOrEmpty(SocialNetworkId))
        {
            result.UseCallback(false);
            return;
        }

        XmlRpcHandler.SendRequest(new GetUserIdFBRequest { FacebookUserId = SocialNetworkId }, info =>
        {
            if (!info.NoErrors || !(info.Response is GetUserIdFBResponse))
            {
                result.UseCallback(false);
                return;
            }

            InternalNetworkId = ((GetUserIdFBResponse)info.Response).UserId;
            result.UseCallback(true);
        });
    }

    public void DownloadProfileImage(Action<Texture2D> result)
    {
        if (ProfileImage != null)
        {
            result.UseCallback(ProfileImage);
            return;
        }

        // The caller is queued before the in-progress flag is checked, so concurrent requests
        // share one download and all receive the same texture.
        _downloadAvetarResponses.AddLast(result);

        if (_isAvatarDownloading)
            return;

        _isAvatarDownloading = true;

        AvatarDownloader.Download(PictureUrl, delegate(Texture2D texture)
        {
            _isAvatarDownloading = false;

            foreach (Action<Texture2D> downloadAvetarResponse in _downloadAvetarResponses)
            {
                downloadAvetarResponse.UseCallback(texture);
            }

            // A null texture is stored too, which leaves ProfileImage null, so the next call
            // starts a fresh download.
            ProfileImage = texture;
            _downloadAvetarResponses.Clear();
        });
    }

    public void GetLevelScore(int levelId, Action<int> result)
    {
        if (_levelScores.ContainsKey(levelId))
        {
            result.UseCallback(_levelScores[levelId]);
            return;
        }

        // Levels above LastLevelId, or a friend with no synced id, score 0 without a request and
        // without caching.
        if (LastLevelId < levelId || InternalNetworkId == 0)
        {
            result.UseCallback(0);
            return;
        }

        XmlRpcHandler.SendRequest(new GetLevelProgressRequest { UserId = InternalNetworkId, LevelId = levelId}, delegate
        (RequestResponseInfo info)
        {
            if (!string.IsNullOrEmpty(info.ErrorMessage) || !(info.Response is GetLevelProgressResponse) || !string.IsNullOrEmpty(info.Response.Error))
            {
                // Failures are cached as 0, so that level is not requested again on this object.
                _levelScores[levelId] = 0;
                result.UseCallback(0);
                return;
            }

            GetLevelProgressResponse response = info.Response as GetLevelProgressResponse;
            _levelScores[levelId] = response.LevelScore;
            result.UseCallback(response.LevelScore);
        });
    }
}
