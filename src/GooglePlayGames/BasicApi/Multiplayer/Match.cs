namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>
    /// The delegate invoked when the match status is changed 
    /// and it is the user's turn to play.
    /// </summary>
    /// <param name="match">The match</param>
    /// <param name="shouldAutoLaunch">Whether a turn based activity 
    /// should be triggered automatically after the delegate is invoked.
    /// </param>
    public delegate void MatchDelegate(TurnBasedMatch match, bool shouldAutoLaunch);
}
