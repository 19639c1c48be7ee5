/// <summary>
/// Plain data for a match result: versus type, BP, HP and win bonuses, whether it was won, and the
/// error state.
/// </summary>
public class ResultParams
{
	public VsTypes VsType;
	public int BP;
	public int HPBonus;
	public int WinBonus;
	public bool IsWin;
	public GameErrorState ErrorState;
}
