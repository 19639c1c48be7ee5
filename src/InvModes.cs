/*
 * The friend-match modes: invite friends into a new match (SingleMode, also called Invite) or take
 * an invitation from the inbox (RoomMode). A value is the ViewId of its ModeView and the index of
 * its text in NavBarView.VsFriendModeTextViews.
 */
public enum InvModes
{
	Invite = 0,
	SingleMode = 0,
	RoomMode = 1,
}
