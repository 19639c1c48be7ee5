// Stand-in for Play Games' Participant: one member of a real-time room.
namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Participant
	{
		public Participant(string participantId, string displayName)
		{
			ParticipantId = participantId;
			DisplayName = displayName;
		}

		public string ParticipantId { get; private set; }
		public string DisplayName { get; private set; }
	}
}
