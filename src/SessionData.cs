/// <summary>
/// Holds per-player counters for friend and world battles, wins, high scores and streaks, plus a
/// timestamp and a recovery time. MergeWith overlays another instance field by field, taking each
/// nonzero value from the other instance and treating zero as unset.
/// </summary>
public class SessionData
{
  public int UsingCharaId;
  public int FriendBattles;
  public int FriendWins;
  public int FHighScore;

  public int WordBattles;
  public int WorldWins;
  public int WHighScore;

  public int WStreakNext;
  public int WStreakWins;

  public int FStreakNext;
  public int FStreakWins;

  public long LastTimeInterval;
  public double RecoveryTimeInSeconds;

  public SessionData()
  {
    UsingCharaId = 0;
    FriendWins = 0;
    WorldWins = 0;
    WStreakNext = 0;
    WStreakWins = 0;
    FStreakNext = 0;
    FStreakWins = 0;
    RecoveryTimeInSeconds = 0;
    // Starts at the current UTCTime.UnixTime ticks rather than zero, so it survives merges even
    // with a zero value.
    LastTimeInterval = UTCTime.UnixTime.Ticks;
  }

  /// <summary>
  /// Example: this.FriendWins is 5. If other.FriendWins is 3, the result is 3; if it is 0, the
  /// result stays 5. A smaller nonzero value from other therefore replaces a larger one, including
  /// high scores.
  /// </summary>
  public void MergeWith(SessionData other)
  {
    RecoveryTimeInSeconds = other.RecoveryTimeInSeconds != 0 ? other.RecoveryTimeInSeconds : RecoveryTimeInSeconds;
    LastTimeInterval = other.LastTimeInterval != 0 ? other.LastTimeInterval : LastTimeInterval;
    UsingCharaId = other.UsingCharaId != 0 ? other.UsingCharaId : UsingCharaId;
    FriendWins = other.FriendWins != 0 ? other.FriendWins : FriendWins;
    WorldWins = other.WorldWins != 0 ? other.WorldWins : WorldWins;
    FriendBattles = other.FriendBattles != 0 ? other.FriendBattles : FriendBattles;
    WordBattles = other.WordBattles != 0 ? other.WordBattles : WordBattles;
    FHighScore = other.FHighScore != 0 ? other.FHighScore : FHighScore;
    WHighScore = other.WHighScore != 0 ? other.WHighScore : WHighScore;
    WStreakWins = other.WStreakWins != 0 ? other.WStreakWins : WStreakWins;
    WStreakNext = other.WStreakNext != 0 ? other.WStreakNext : WStreakNext;
    FStreakWins = other.FStreakWins != 0 ? other.FStreakWins : FStreakWins;
    FStreakNext = other.FStreakNext != 0 ? other.FStreakNext : FStreakNext;
  }

  public int TotalWins()
  {
    // Adds friend and world wins.
    return FriendWins + WorldWins;
  }

  public static SessionData CreateDefault()
  {
    return new SessionData();
  }
}
