/*
 * Help popup that closes on OK, on an overlay tap, or on back once it has finished opening.
 */
using UnityEngine;

public class HelpWindow1 : WindowSceneRoot {
  private bool _isReady = false;

  public override void StartScene() {
    base.StartScene();
  }

  /// <summary>
  /// Back is ignored until this marks the popup as fully shown.
  /// </summary>
  protected override void OnPopupCompleted() {
    base.OnPopupCompleted();
    _isReady = true;
  }

  public void OnOK() {
    _isReady = false;
    Close();
  }

  public void OnPrev() {
    if (_isReady == true ) {
      Close();
    }
  }

  public override void Close() {
    _isReady = false;
    base.Close();
  }

  public void OnOverlay() {
    _isReady = false;
    Close();
  }
}
