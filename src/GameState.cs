// Where a fight stands: set up, counting in, fighting, cut off, or over.
public enum GameState
{
	INIT,
	PREBATTLE,
	BATTLE,
	DISCONNECTED,
	WIN,
	LOSE,
}
