// The lobby's screens: character select, play mode select, friend mode select, result, room.
public enum LobiViewStates
{
	CharaSelect,
	PlaySelect,
	InvSelect,
	Result,
	Room,
}
