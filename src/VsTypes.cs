// What a fight is played against: training, a stranger (world), a friend, or as labelled for analytics.
public enum VsTypes
{
	TrainingMode,
	VsWord,
	VsFriend,
	PVP,
	VSCPU,
}
