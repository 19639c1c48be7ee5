/*
 * Base for the root component of each scene that SceneManager drives. SceneManager waits for
 * isInitialized, then calls InitWithParam when a parameter was given, then InitAsync, then
 * StartScene. Remove uses cacheType to choose between destroying and hiding. Each BeginLoad
 * overload creates its own cancellation token, keeps it in a set until the load completes, and
 * sends the request through a lazily fetched asset context. Dispose unloads that context;
 * OnDestroy calls it, and so does Format when cacheType is Always.
 */
using System;
using System.Collections.Generic;
using Beltelio;
using Beltelio.Assets;

namespace Beltelio.Scene {
	public abstract class SceneRootBase : BaseScript, IDisposable, IContext {
		
		/// <summary>
		/// When set, SceneManager calls StartScene on every activation pass that includes this
		/// scene, even if its object was already active.
		/// </summary>
		public bool alwaysCallStartScene;
		public CacheType cacheType = CacheType.UntilChangeScene;
		
		bool _isInitialized;
		public bool isInitialized {
			get {
				return _isInitialized;
			}
		}
		
		public virtual bool triggerGC {
			get {
				return false;
			}
		}

		public override void Init() {
			base.Init();
			_isInitialized = true;
		}

		public virtual void InitWithParam(object sceneParam) {

		}

		/// <summary>
		/// Overrides must eventually invoke onComplete, because SceneManager keeps its activation
		/// loop running until every pending InitAsync has called back.
		/// </summary>
		public virtual void InitAsync(Action onComplete) {
			onComplete();
		}
		
		public virtual void StartScene() {

		}

		IContext _assetContext;
		HashSet<CancellationToken> _cancels;

		public override void Format() {
			_isInitialized = false;
			if(cacheType == CacheType.Always) Dispose();
			
			base.Format();
		}

		/// <summary>
		/// シーンが違っても関連のあるシーンを返す
		/// </summary>
		public virtual List<Type> GetRelativeScenes() {
			return new List<Type>();
		}

		/// <summary>
		/// シーン遷移したら同時に隠されるシーン
		/// </summary>
		public virtual List<Type> GetLinkedScenes() {
			return new List<Type>();
		}

		public virtual void Remove(bool isChangeScene = false) {
			// None always destroys, UntilChangeScene destroys only during a scene change and
			// otherwise hides, and Always always hides. For example, UntilChangeScene with
			// isChangeScene false hides the scene.
			if(cacheType == CacheType.None || (cacheType == CacheType.UntilChangeScene && isChangeScene)) {
				SceneManager.Instance.DestroyScene(this.GetType());
			}  else {
				SceneManager.Instance.HideScene(this.GetType());
			}
		}

		public override void OnDestroy() {
			Dispose();

			base.OnDestroy();
		}

		public enum CacheType {
			Always,
			UntilChangeScene,
			None,
		}

		IContext AssetContext {
			get {
				return _assetContext ?? (_assetContext = AssetBundleManager.GetContext());
			}
		}
		HashSet<CancellationToken> CancelList {
			get {
				if(_cancels == null) {
					_cancels = new HashSet<CancellationToken>();
				}
				return _cancels;

			}
		}

		public Operation<TAsset> BeginLoad<TAsset> (string assetBundleName, string assetName)
			where TAsset : UnityEngine.Object {
			// Each load gets its own token in CancelList, and completion removes it, so the set
			// holds only the loads still in flight.
			CancellationToken cancel = new CancellationToken();
			CancelList.Add(cancel);
						
			var result = AssetContext.BeginLoad<TAsset>(assetBundleName, assetName, cancel)
					.OnCompleted((load)=>{ CancelList.Remove(cancel); });
			return result;
		}

		public Operation<TAsset> BeginLoad<TAsset> (string assetBundleName, string assetName, CancellationToken cancellationToken)
			where TAsset : UnityEngine.Object {
			CancellationToken cancel = new CancellationToken();
			// The caller's token cancels the internal one, while the internal token still lets
			// CancelAllAssetsLoading reach this load.
			cancellationToken.Register(()=>{ cancel.Cancel(); });
			CancelList.Add(cancel);
						
			var result = AssetContext.BeginLoad<TAsset>(assetBundleName, assetName, cancel)
					.OnCompleted((load)=>{ CancelList.Remove(cancel); });
			
			return result;
		}

		public Operation<TAsset> BeginLoad<TAsset> (string assetBundleName, string assetName,
			AssetBundleLoadOptions options)
			where TAsset : UnityEngine.Object {
			CancellationToken cancel = new CancellationToken();
			CancelList.Add(cancel);
						
			var result = AssetContext.BeginLoad<TAsset>(assetBundleName, assetName, options, cancel)
					.OnCompleted((load)=>{ CancelList.Remove(cancel); });
			
			return result;
		}

		public Operation<TAsset> BeginLoad<TAsset> (string assetBundleName, string assetName,
			AssetBundleLoadOptions options, CancellationToken cancellationToken)
			where TAsset : UnityEngine.Object {
			CancellationToken cancel = new CancellationToken();
			cancellationToken.Register(()=>{ cancel.Cancel(); });
			CancelList.Add(cancel);
					
			var result = AssetContext.BeginLoad<TAsset>(assetBundleName, assetName, options, cancel)
					.OnCompleted((load)=>{ CancelList.Remove(cancel); });
			return result;
		}

		public void UnloadAssets () {
			if (_assetContext != null) {
				_assetContext.UnloadAssets();
			}
			_assetContext = null;
		}

		protected void CancelAllAssetsLoading() {
			// The set is dropped rather than cleared; a completion callback that arrives
			// afterwards goes through CancelList and removes its token from a fresh, empty set.
			if(_cancels != null) {
				foreach(var cancel in _cancels) {
					cancel.Cancel();
				}
				_cancels = null;
			}
		}

		public void Dispose() {
			UnloadAssets();
		}
	}
}
