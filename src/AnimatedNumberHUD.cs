/*
 * Debug IMGUI panel with three buttons: one sets a random number from 120 to 832931 on this
 * object's AnimatedNumber, one starts a five-loop blink that logs when done, and one spawns the
 * effect prefab at the target's origin.
 */
using System;
using UnityEngine;

/// <summary>
/// AnimatedNumberのサンプルコード
/// </summary>
public class AnimatedNumberHUD : MonoBehaviour {
	// エフェクトがでる位置
	public Transform PingPingTarget;
	// エフェクトのプレハブ
	public GameObject PingPingPrefab;

	void OnGUI() {
		if (GUILayout.Button("SetNumber")) {
			int value = UnityEngine.Random.Range(120, 832932);
			AnimatedNumber an = GetComponent<AnimatedNumber>();
			an.Number = value;
		}

		if (GUILayout.Button("Blink")) {
			AnimatedNumber an = GetComponent<AnimatedNumber>();
			an.SetBlink(0, 0.1f, 5, delegate() { Debug.Log("OK"); });
		}

		if (GUILayout.Button("Effect")) {
			GameObject ping = UnityEngine.Object.Instantiate(PingPingPrefab) as GameObject;
			ping.transform.parent = PingPingTarget;
			ping.transform.localPosition = Vector3.zero;
			ping.transform.localScale = Vector3.one;
		}
	}
}
