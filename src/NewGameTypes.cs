// How a new game is started from the lobby: training, against the CPU, quick match, or a friend's invitation.
public enum NewGameTypes
{
	Single,
	VsAi,
	QuickMatch,
	Invite,
	AcceptInv,
	FromInbox,
}
