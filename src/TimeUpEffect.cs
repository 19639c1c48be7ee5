/*
 * Exposes a static instance whose EffectObject starts hidden and is turned on or off by static
 * Show and Hide. Awake has to run before either call.
 */
using UnityEngine;

public class TimeUpEffect : MonoBehaviour {

	public static TimeUpEffect instance;

	public GameObject EffectObject;
	public float EffectDelayTime;

	void Awake()
	{
		instance = this;
		
		if(EffectObject.activeSelf)
			EffectObject.SetActive(false);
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
