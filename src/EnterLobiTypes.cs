// How the lobby is entered: from the waiting room (or start-up), or at the end of a game.
public enum EnterLobiTypes
{
	WaitingRomm,
	EndOfGame,
}
