/*
 * Invitation popup that shows the inviter and reports acceptance through OnResult.
 */
using UnityEngine;

public class InvArrivedWindow : WindowSceneRoot {
  public UILabel InviterName;

  public System.Action<bool> OnResult;

  public override void InitWithParam(object sceneParam)
  {
    base.InitWithParam(sceneParam);
    // The scene parameter is shown through string.Format, so a null parameter prints just "from ".
    InviterName.text = string.Format("from {0}", sceneParam);
  }

  public override void StartScene() {
    base.StartScene();
  }

  protected override void OnPopupCompleted() {
    base.OnPopupCompleted();
  }

  public void OnOK() {
    // Calls base.Close directly, skipping the override, so OK reports only true and never a false
    // as well.
    base.Close();

    if (OnResult != null)
    {
      OnResult(true);
    }
  }

  /// <summary>
  /// Any close that does not go through OnOK reports a refusal.
  /// </summary>
  public override void Close() {
    base.Close();

    if (OnResult != null)
    {
      OnResult(false);
    }
  }
}
