/*
 * Errors shown to the player (ErrorHelper gives each its text). The global using lets the files
 * that name it plainly reach it.
 */
global using AppConstants;

namespace AppConstants
{
	public enum ErrorCode
	{
		Unknow,
		NetworkNotAvaiable,
		NetworkDisconnected,
		InValidAppVersion,
		AppInMaintenance,
		DataReset,
		AppDataParseError,
	}
}
