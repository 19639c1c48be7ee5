using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialAnim : MonoBehaviour {
	public UITexture Background;
	public UITexture Image;
	public UISprite Title;

	public void SetBackground(int id) {
		BackgroundData data = BackgroundDataManager.Instance.Find(id);
		this.Background.mainTexture = data.Texture;
	}

	/// <summary>
	/// Applies the current new tutorial's image and title sprite at once, resizing each to its
	/// native pixel size, then calls onComplete synchronously; no timed fade happens here.
	/// </summary>
	public void FadeIn(System.Action onComplete = null) {
		TutorialData data = TutorialDataManager.Instance.NewTutorial;
		this.Image.mainTexture = data.Texture;
		this.Image.MakePixelPerfect();

		this.Title.spriteName = data.TitleText;
		this.Title.MakePixelPerfect();

		if (onComplete != null) onComplete();
	}

	public void FadeOut(System.Action onComplete = null) {
		StartCoroutine(IEFadeOut(onComplete));
	}

	/// <summary>
	/// Delays onComplete by 0.1 seconds of scaled time; deactivating the GameObject first stops the
	/// coroutine, so the callback never runs.
	/// </summary>
	IEnumerator IEFadeOut(System.Action onComplete = null) {
		yield return new WaitForSeconds(0.1f);

		if (onComplete != null) onComplete();
	}
}
