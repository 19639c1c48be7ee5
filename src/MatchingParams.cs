using GooglePlayGames.BasicApi.Multiplayer;

// What the waiting room hands the VS screen: both sides' characters, names and records, and the
// session settings passed on to the fight.
public class MatchingParams
{
	public NewGameTypes GameType;

	public CharaData SelfChara;
	public CharaData RivalChara;

	public Participant SelfInfo;
	public Participant RivalInfo;

	public string SelfNickName;
	public string RivalNickName;

	public int SelfWin;
	public int RivalWin;
	public int SelfHighScore;
	public int RivalHighScore;

	public bool IsMaster;
	public bool IsAI;
	public int AILevel;
	public int Seed;
}
