/*
 * Maps an ErrorCode to the text key shown by the error popup.
 */
using UnityEngine;

public static class ErrorHelper {
    /// <summary>
    /// Most cases return a localization key that ErrorPoupWindow assigns to UILocalize.
    /// </summary>
    public static string CodeToText(ErrorCode code)
    {
        switch (code)
        {
            case ErrorCode.InValidAppVersion:
                return "upgrade_notice_explain_text";
            case ErrorCode.AppInMaintenance:
                return "maintain_notice_explain_text";
            case ErrorCode.NetworkNotAvaiable:
                return "error_network_not_avaiable_explain_text";
            case ErrorCode.NetworkDisconnected:
                return "error_network_disconnect_explain_text";
            case ErrorCode.Unknow:
                return "error_unknow_error_occured_explain_text";
            case ErrorCode.DataReset:
                // These two cases return plain English text rather than a key-style name, and it
                // is still assigned as the key.
                return "Application Data Has Been Reset - Close To Terminate";
            case ErrorCode.AppDataParseError:
                return "Application Data Parse Error - Close To Terminate";
            // Any code not listed gets the same key as Unknow.
            default:
                return "error_unknow_error_occured_explain_text";
        }
    }
}
