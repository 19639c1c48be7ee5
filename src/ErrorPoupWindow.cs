/*
 * Error popup that takes an ErrorCode as its scene parameter, shows the matching localized text
 * and writes the code to AppLogger.
 */
using UnityEngine;

[AddComponentMenu("Wrapper/Window/ErrorPoupWindow")]
public class ErrorPoupWindow : WindowSceneRoot {
    public UILocalize UILocalize;
    public override void InitWithParam(object sceneParam)
    {
        base.InitWithParam(sceneParam);

        // A null parameter falls back to Unknow; a non-null value that is not an ErrorCode makes
        // the unboxing cast throw.
        ErrorCode code = ErrorCode.Unknow;
        if (sceneParam != null)
        {
            code = (ErrorCode)sceneParam;
        }

        UILocalize.key = ErrorHelper.CodeToText(code);
        // Asks UILocalize to apply the key it was just given.
        UILocalize.SendMessage("OnLocalize");
        AppLogger.WriteError(code, string.Empty);
    }

    protected override void OnPopupCompleted()
    {
        base.OnPopupCompleted();
    }

    public override void Close()
    {
        base.Close();
    }
}
