/*
 * Plays a ready-then-go start sequence through a static instance. Awake hides EffectObject. Show
 * reveals it and uses Invoke to schedule the ready sound 0.6 seconds later, then the go sound 1.4
 * seconds after that, 2.0 seconds after Show.
 */
using UnityEngine;

public class ReadyGoEffect : MonoBehaviour 
{
	public static ReadyGoEffect instance;

	public GameObject EffectObject;

	void Awake()
	{
		instance = this;

		if(EffectObject.activeSelf)
			EffectObject.SetActive(false);
	}
	
	public static void Show()
	{
		instance.EffectObject.SetActive(true);

		// Invoke finds the method by its name string, so renaming Step01 or Step02 silently stops
		// the sequence. Hide only deactivates EffectObject and leaves any pending calls scheduled.
		instance.Invoke("Step01",0.6f);
	}
	
	public static void Hide()
	{
		instance.EffectObject.SetActive(false);
	}

	void Step01()
	{
        Global.player.SE.ready();

		instance.Invoke("Step02",1.4f);
	}

	void Step02()
	{
        Global.player.SE.go();
	}
}
