/*
 * A character's build; the names are part of sprite names (overlay_thumbnail_<type>...) and match
 * the master data's MODEL column.
 */
public enum CharaType
{
	Girl,
	Fighter,
	Tank,
	Hunter,
}
