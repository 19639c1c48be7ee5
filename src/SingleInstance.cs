/*
 * Caches the first object of type T found, searching again while the cache is null; yields null
 * when none exists.
 */
using UnityEngine;


public class SingleInstance<T> where T : MonoBehaviour
{
	private static T _instance;
	
	public static T Instance {
		get {
			if(_instance == null) {
				_instance = UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
			}
			
			return _instance;
		}
	}
}
