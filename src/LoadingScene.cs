/*
 * Moves to another scene through an intermediate loading scene. LoadingSceneParam carries the
 * target scene name, whether to add a history entry, and an optional transition animation. On
 * start, the scene waits a frame, cleans resources and asks SceneManager for the change. When the
 * change finishes, it hides the transition, shields and loading indicator.
 */
using UnityEngine;
using System.Collections;

using Beltelio;

public class LoadingSceneParam {
  public readonly bool addHistory;
  public readonly string nextScene;
  public readonly TransitionAnimation transitionAnimation;

  public LoadingSceneParam(
      string aNextScene,
      bool anAddHistory,
      TransitionAnimation aTransitionAnimation
  ) {
    this.addHistory = anAddHistory;
    this.nextScene = aNextScene;
    this.transitionAnimation = aTransitionAnimation;
  }
}

public class LoadingScene : SceneRoot {

  private LoadingSceneParam _param;

  public override void InitWithParam(object sceneParam) {
    base.InitWithParam(sceneParam);
    _param = (LoadingSceneParam)sceneParam;
  }

  public override void StartScene() {
    base.StartScene();
    StartCoroutine(CoLoadNext());
  }

  private IEnumerator CoLoadNext() {
    // Waits one frame before asking for the scene change.
    yield return null;
    // Registered before the change so the finish callback catches this transition.
    Singleton<SceneManager>.Instance.AddOnFinishChangeScene(OnTransitionFinished);
    Singleton<SceneManager>.Instance.CleanResources();
    Singleton<SceneManager>.Instance.ChangeScene(_param.nextScene, null, _param.addHistory);
  }

  protected void OnTransitionFinished() {
    if (_param.transitionAnimation != null) {
      _param.transitionAnimation.gameObject.SetActive(false);
    }
    _param = null;
    Singleton<ShieldManager>.Instance.HideClearShield();
    Singleton<ShieldManager>.Instance.HideAlphaShield();
    Singleton<LoadingManager>.Instance.HideTransitionLoading();
    // Unregisters itself, so the callback runs once per transition. _param is cleared above, so a
    // second call would throw.
    Singleton<SceneManager>.Instance.RemoveOnFinishChangeScene(OnTransitionFinished);
  }
}
