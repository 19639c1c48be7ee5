/*
 * Registers the character prefabs with CacheManager, creates one idle instance of each, then calls
 * onComplete a frame later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Beltelio;

public class CharaLoader : MonoBehaviour
{
    public GameObject[] CharaPrefabs;
    public Coroutine Load(System.Action onComplete = null)
    {
        return StartCoroutine(IELoad(onComplete));
    }

    private IEnumerator IELoad(System.Action onComplete = null)
    {
        Dictionary<string, int> allocate = new Dictionary<string, int>();

        foreach (GameObject chara in CharaPrefabs)
        {
            // Prefab names must be unique, because Add throws on a duplicate key. PreAllocate also
            // needs every name to be registered by the Load call below.
            allocate.Add(chara.name, 1);
        }

        Singleton<CacheManager>.Instance.Load(CharaPrefabs);
        Singleton<CacheManager>.Instance.PreAllocate(allocate);

        yield return new WaitForEndOfFrame();

		if(onComplete != null)
			onComplete();
	}
}
