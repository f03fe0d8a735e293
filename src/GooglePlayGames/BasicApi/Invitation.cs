namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Invitation received delegate, invoked when we receive a request
    /// for the user to join a multiplayer game
    /// </summary>
    /// <param name="invitation">The Invitation</param>
    /// <param name="shouldAutoAccept">Whether the game should automatically accept the invitation</param>
    public delegate void InvitationReceivedDelegate(
        GooglePlayGames.BasicApi.Multiplayer.Invitation invitation,
        bool shouldAutoAccept);   
}
