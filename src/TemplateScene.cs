/*
 * Minimal scene whose Close switches to LobiScene with no parameter.
 */
using UnityEngine;
using Beltelio;

public class TemplateScene : SceneRoot {

	public void Close() {
		SceneManager.Instance.ChangeScene<LobiScene>(null);
	}

	void OnGUI() {
	}
}
