namespace GooglePlayGames.BasicApi.Multiplayer
{

    /// <summary>
    /// Our own delegate type for when we receive a turn based match.
    /// We do our own because we want to be able to pass an argument
    /// to tell whether a new match should be immediately started.
    /// </summary>
    public delegate void MatchDelegate(TurnBasedMatch match, bool shouldAutoLaunch);
}
