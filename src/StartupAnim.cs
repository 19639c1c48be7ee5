/*
 * FadeIn calls its callback at once, while FadeOut waits TransitionDuration seconds in a coroutine
 * before calling it; TopScene uses FadeOut to delay the lobby change.
 */
using UnityEngine;
using System.Collections;

public class StartupAnim : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public float TransitionDuration = 0.3f;
	
	public void FadeIn(System.Action onComplete = null)
	{
		if(onComplete != null)
		{
			onComplete();
		}
	}
	
	public void FadeOut(System.Action onComplete = null)
	{
		StartCoroutine(IEFadeOut(onComplete));
	}
	
	IEnumerator IEFadeOut(System.Action onComplete = null)
	{
		yield return new WaitForSeconds(TransitionDuration);
		if(onComplete != null)
		{
			onComplete();
		}
	}
}
