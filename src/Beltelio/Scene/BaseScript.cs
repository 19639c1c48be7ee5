/*
 * Base of the project's behaviours and scenes. Init runs once the object has started (so the
 * references other components set in their Start are there) and again each time the object is
 * enabled after that; Format runs each time it is disabled, so a cached scene that is hidden and
 * shown again is formatted and initialised afresh. Preformat is the message SceneManager
 * broadcasts before it hides or destroys a scene.
 */
using UnityEngine;

namespace Beltelio.Scene {
	public class BaseScript : MonoBehaviour {

		bool _isStarted;

		public virtual void Awake() {
		}

		void Start() {
			_isStarted = true;
			Init();
		}

		void OnEnable() {
			if(_isStarted) Init();
		}

		void OnDisable() {
			if(_isStarted) Format();
		}

		public virtual void Init() {
		}

		public virtual void Format() {
		}

		protected virtual void Preformat() {
		}

		public virtual void OnDestroy() {
		}
	}
}
