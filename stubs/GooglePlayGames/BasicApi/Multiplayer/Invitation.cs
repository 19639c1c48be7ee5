// Stand-in for Play Games' Invitation: an invitation to a room, by id, from the inviter.
namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Invitation
	{
		public Invitation(string invitationId, Participant inviter)
		{
			InvitationId = invitationId;
			Inviter = inviter;
		}

		public string InvitationId { get; private set; }
		public Participant Inviter { get; private set; }
	}
}
