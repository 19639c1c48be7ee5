/*
 * When OnFinish is called, the object is passed to EffectManager.Instance.Destroy rather than
 * destroyed directly.
 */
using UnityEngine;

public class TextEffectController : MonoBehaviour {
	
	void OnFinish()
	{
		EffectManager.Instance.Destroy(gameObject);
	}
}
