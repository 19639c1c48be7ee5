/*
 * Gives each subclass T one shared instance. The first access to Instance, or the first Awake,
 * registers the object, keeps it across scene loads and calls Init once; any later duplicate
 * component destroys itself.
 */
using System;
using UnityEngine;

namespace Beltelio {
	public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>{

		protected Singleton() {}
		
		private static T _instance;
		private static Boolean isInitialized = false;

		public static T Instance {
			get {
				if(_instance == null) {
					_instance = FindObjectOfType(typeof(T)) as T;
					if(_instance == null) {
						throw new Exception("No instance of " + typeof(T).ToString());
					}
					
					if(isInitialized == false) {
						DontDestroyOnLoad(_instance.gameObject);
						isInitialized = true;
						_instance.Init();
					}
				}
				return _instance;
			}
		}
		
		void Awake() {
			if(_instance == null) {
				_instance = this as T;
			} else if(_instance != this) {
				Debug.LogError("Another instance of " + GetType() + " is already exist! Destroying self...");
				DestroyImmediate(this);
				return;
			}
			if(isInitialized == false) {
				DontDestroyOnLoad(gameObject);
				isInitialized = true;
				_instance.Init();
			}
		}

		public virtual void Init() {}

		/// <summary>
		/// isInitialized stays true here, so a lookup after quitting does not run Init again.
		/// </summary>
		void OnApplicationQuit () {
			_instance = null;
		}
	}
}
