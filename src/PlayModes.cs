/*
 * The play modes of the lobby's mode select. A value is the ViewId of its ModeView and the index
 * of its text in NavBarView.PlayModeTextViews.
 */
public enum PlayModes
{
	VS_World = 0,
	Traning = 1,
	VS_Friend = 2,
}
