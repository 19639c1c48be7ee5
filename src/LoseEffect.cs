/*
 * Keeps one overlay object hidden from Awake, which also assigns the static instance that Show and
 * Hide depend on.
 */
using UnityEngine;

public class LoseEffect : MonoBehaviour
{
	public static LoseEffect instance;
	public GameObject EffectObject;
	public float EffectDelayTime;
	
	void Awake()
	{
		instance = this;
		if (EffectObject.activeSelf) {
			EffectObject.SetActive(false);
		}
	}
	
	public static void Show()
	{
		instance.EffectObject.SetActive(true);
	}

	public static void Hide()
	{
		instance.EffectObject.SetActive(false);
	}
}
