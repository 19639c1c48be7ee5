// Stand-in for Play Games' TurnBasedMatch: named by the project's MatchDelegate only; no turn-based play.
namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class TurnBasedMatch
	{
	}
}
