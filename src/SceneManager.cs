/*
 * Coordinates additively loaded Unity scenes, each identified by the exact type of its
 * SceneRootBase component. ChangeScene, BackScene and AddScene queue one-shot callbacks on
 * _onFinishLoadingOnce and start ActivateScene. ActivateScene loads missing scenes, activates
 * them, follows their relative scenes, waits for every InitAsync and every WaitStartScene hold,
 * calls StartScene, fires the callbacks and then loads linked scenes in the background. The
 * coroutine that starts a pass drives it; any later call made while the pass is running only
 * queues its type. The scene-change callbacks then hide or remove scenes outside the new set and
 * keep a history of up to 20 main scenes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Beltelio;
using Beltelio.Scene;
using UnityEngine;
using At.Pkgs.Logging;

public class SceneManager : Singleton<SceneManager> {
	/// <summary>
	/// Adding a 21st history entry drops the oldest one.
	/// </summary>
	const int _maxMainSceneHistoryCount = 20;

	public delegate void OnCleanResources();
	public delegate void OnFinishCancelOnce();
	public delegate void OnFinishChangeScene();
	public delegate void OnFinishLoading();
	public delegate void OnFinishLoadingOnce();
	public delegate void OnStartChangeScene();
	public delegate void OnStartLoading();
	public delegate bool OnValidateChangeScene (System.Type sceneType);

	OnStartLoading _onStartLoading;
	OnFinishLoading _onFinishLoading;
	OnStartChangeScene _onStartChangeScene;
	OnFinishChangeScene _onFinishChangeScene;
	OnFinishLoadingOnce _onFinishLoadingOnce;
	OnFinishCancelOnce _onFinishCancelOnce;
	OnCleanResources _onCleanResources;
	OnValidateChangeScene _onValidateChangeScene;

	/// <summary>
	/// Holds every root found at startup or loaded later, keyed by its exact runtime type; hidden
	/// scenes stay here, and DestroyScene removes entries.
	/// </summary>
	Dictionary<Type, SceneRootBase> _sceneRoots;

	/// <summary>
	/// Types in the current activation pass. The set also removes duplicates, and while it is
	/// non-empty isLoading is true.
	/// </summary>
	HashSet<Type> _activatingSceneSet;

	/// <summary>
	/// Types popped from the target stack whose root has not yet been found in _sceneRoots.
	/// </summary>
	List<Type> _loadingSceneList;

	/// <summary>
	/// Roots activated in this pass whose InitAsync has not yet been started.
	/// </summary>
	List<SceneRootBase> _activatingSceneList;

	Stack<Type> _loadTargetSceneStack;

	Stack<Type> _backendLoadingSceneStack;

	/// <summary>
	/// Types whose additive load is in progress, so that a second LoadScene for the same type waits
	/// instead of loading it twice.
	/// </summary>
	HashSet<Type> _loadingSceneSet;

	/// <summary>
	/// Filled only when a type first enters a pass, and cleared when the pass ends.
	/// </summary>
	Dictionary<Type, object> _sceneParams;

	HashSet<Type> _reloadableSceneSet;

	/// <summary>
	/// Set by CancelLoading and read by the activation loop and by every once-callback. It is reset
	/// only at the end of ActivateScene, after the queues are cleared.
	/// </summary>
	bool _isCanceledLoading;

	LinkedList<Type> _mainSceneHistory;

	bool _isChanging;

	/// <summary>
	/// While this is above zero, the activation loop keeps yielding frames and does not reach
	/// StartScene.
	/// </summary>
	int _waitingStartSceneCount;

	public override void Init() {
		base.Init();
		_sceneRoots = new Dictionary<Type, SceneRootBase>();
		_activatingSceneSet = new HashSet<Type>();
		_loadTargetSceneStack = new Stack<Type>();
		_loadingSceneList = new List<Type>();
		_activatingSceneList = new List<SceneRootBase>();
		_backendLoadingSceneStack = new Stack<Type>();
		_loadingSceneSet = new HashSet<Type>();
		_sceneParams = new Dictionary<Type, object>();
		_reloadableSceneSet = new HashSet<Type>();
		_isCanceledLoading = false;
		_mainSceneHistory = new LinkedList<Type>();

		Instance.StartCoroutine(InitBeginingScenes());
	}

	/// <summary>
	/// シーンが読み込み中かどうか
	/// </summary>
	public bool isLoading{
		get{
			return _activatingSceneSet.Count > 0;
		}
	}

	/// <summary>
	/// 裏で読み込み中かどうか
	/// </summary>
	public bool isBackendLoading{
		get{
			return _backendLoadingSceneStack.Count > 0;
		}
	}

	public bool isChanging {
		get {
			return _isChanging;
		}
		private set {
			_isChanging = value;
		}
	}
	/// <summary>
	/// 現在の読み込まれたメインシーン
	/// </summary>
	public Type currentMainScene{
		get {
			return _currentMainScene;
		}
		private set {
			Debug.Log(_currentMainScene + " => " + value);
			AppLogger.Info(_currentMainScene + " => " + value, "SceneManager");
			_currentMainScene = value;
		}
	}

	/// <summary>
	/// 現在読み込みこんでいるシーン
	/// </summary>
	public Type currentLoadingScene{
		get;
		private set;
	}

	/// <summary>
	/// 前回読み込まれたメインシーン
	/// </summary>
	public Type previousMainScene{
		get {
			// Returns the second-to-last history entry; for a history of [A, B, C] this is B.
			// Roots found at startup are not added to the history, so one change away from the
			// first scene still gives null here.
			if(_mainSceneHistory.Count > 1) {
				return _mainSceneHistory.Last.Previous.Value ;
			} else {
				return null;
			}
		}
	}

	IEnumerator InitBeginingScenes() {
		// Every root is registered, including inactive ones. Each active root in turn becomes
		// currentMainScene, so the last active one found wins.
		UnityEngine.Object[] objects = Resources.FindObjectsOfTypeAll(typeof(SceneRootBase));
		
		int asyncCounter = 0;
		foreach(System.Object obj in objects) {
			SceneRootBase sceneRoot = (SceneRootBase)obj;
			System.Type sceneType = sceneRoot.GetType();
			_sceneRoots[sceneType] = sceneRoot;

			if(!sceneRoot.gameObject.activeSelf) continue;

			currentMainScene = sceneType;

			// Waits frame by frame for the root to report initialized before starting its
			// InitAsync.
			while(!sceneRoot.isInitialized) {
				yield return null;
			}

			asyncCounter++;
			sceneRoot.InitAsync(()=>{
				asyncCounter--;
			});
		}
		
		while(asyncCounter > 0) {
			yield return null;
		}
		
		// 同期的部分があるので全部揃ったところでようやくStart
		foreach(SceneRootBase sceneRoot in _sceneRoots.Values) {
			if(!sceneRoot.gameObject.activeSelf) continue;
			sceneRoot.StartScene();
		}
	}

	public void ChangeScene<T>(object sceneParam = null, bool isAddHistory = true) where T : SceneRootBase {
		ChangeScene(typeof(T), sceneParam, isAddHistory);
	}
	
	public void ChangeScene(string sceneName, object sceneParam = null, bool isAddHistory = true){
		// Type.GetType needs an assembly-qualified name unless the type is in the calling assembly
		// or mscorlib.
		System.Type t = System.Type.GetType(sceneName);
		if(t != null && typeof(SceneRootBase).IsAssignableFrom(t)) {
			ChangeScene(t, sceneParam, isAddHistory);
		} else {
			Debug.LogWarning(sceneName + " is not SceneRootBase");
		}
	}

	public void ChangeScene(System.Type sceneType, object sceneParam = null, bool isAddHistory = true) {
		if(currentMainScene == sceneType && !_reloadableSceneSet.Contains(sceneType)) {
			Debug.Log("同じシーンに遷移しようとしているので弾きました");
			return;
		}

		// This runs when the pass ends. If the pass was canceled, it leaves both the history and
		// currentMainScene untouched.
		OnFinishLoadingOnce onFinish = ()=>{
			if(!_isCanceledLoading) {
				if(isAddHistory) {
					_mainSceneHistory.AddLast(sceneType);
					if(_mainSceneHistory.Count > _maxMainSceneHistoryCount) {
						_mainSceneHistory.RemoveFirst();
					}
				}

				currentMainScene = sceneType;
			}
		};
		// The callback is registered before ChangeSceneInternal so that a refused change can
		// unregister it.
		_onFinishLoadingOnce += onFinish;

		ChangeSceneInternal(sceneType, sceneParam, onFinish);
	}


	void ChangeSceneInternal(Type sceneType, object sceneParam = null, OnFinishLoadingOnce onFinish = null) {

		if(_onValidateChangeScene != null) {
		// Each validator is called separately, so any single false refuses the change; invoking
		// the combined delegate would return only the last validator's result.
		foreach(OnValidateChangeScene dg in _onValidateChangeScene.GetInvocationList())
		{
			if(!dg(sceneType))
			{
				Debug.Log("The scene change is prohibited: " + sceneType.Name);
				_onFinishLoadingOnce -= onFinish;
				return;
			}
		}
		}


		// A change requested while another is running is dropped, not queued.
		if(isChanging)
		{
			_onFinishLoadingOnce -= onFinish;
			return;
		}
		isChanging = true;

		// This is added after the caller's onFinish, so it runs after the history update.
		// _activatingSceneSet still holds this pass's types at that point, because ActivateScene
		// fires the callbacks before clearing it.
		_onFinishLoadingOnce += ()=>{
			isChanging = false;
			if(!_isCanceledLoading) {
				List<Type> relativeSceneList = new List<System.Type>();
				HashSet<Type> relativeSceneSet = new HashSet<System.Type>();

				// 今回ロードされなかったシーンは必要なさそうなので使われているシーンは隠しておく
				foreach(KeyValuePair<Type, SceneRootBase> kvp in _sceneRoots) {
					if(_activatingSceneSet.Contains(kvp.Key)) {
						foreach(Type linkedSceneType in kvp.Value.GetLinkedScenes()) {
							relativeSceneSet.Add(linkedSceneType);

							SceneRootBase linkedScene;
							if(_sceneRoots.TryGetValue(linkedSceneType, out linkedScene)) {
								foreach(Type type in linkedScene.GetRelativeScenes()) {
									relativeSceneSet.Add(type);
								}
							}
						}
					} else {
						relativeSceneList.Add(kvp.Key);
					}
				}

				// Candidates are collected first because Remove can reach DestroyScene, which
				// deletes from _sceneRoots. For example, if the pass activated Main, Main links
				// Shop, Shop lists Header as relative, and Old is also loaded, then Shop and
				// Header are hidden and Old is removed according to its cacheType.
				foreach(Type relativeScene in relativeSceneList) {
					if(relativeSceneSet.Contains(relativeScene)) {
						HideScene(relativeScene);
					} else if(_sceneRoots.ContainsKey(relativeScene)) {
						_sceneRoots[relativeScene].Remove(true);
					}
				}
			}
			// This fires even when the pass was canceled.
			if(_onFinishChangeScene != null) _onFinishChangeScene();
		};

		if(_onStartChangeScene != null) _onStartChangeScene();

		StartCoroutine(ActivateScene(sceneType, sceneParam));
		return;
	}

	public bool BackScene(object sceneParam = null) {
		return BackScene(null, sceneParam);
	}
	
	public bool BackScene(OnFinishLoadingOnce onComplete, object sceneParam = null) {
		if(previousMainScene == null) {
			Debug.Log("no scene to back");
			return false;
		}
		
		// For a history of [A, B, C], this loads B, drops C and makes B current. The method
		// returns true even if validators or a running change then refuse the request.
		OnFinishLoadingOnce onFinish = ()=>{
			if(!_isCanceledLoading) {
				_mainSceneHistory.RemoveLast();
			}
			currentMainScene = _mainSceneHistory.Last.Value;
			if(onComplete != null) {
				onComplete();
			}
		};
		_onFinishLoadingOnce += onFinish;
		
		ChangeSceneInternal(previousMainScene, sceneParam, onFinish);
		return true;
	}

	/// <summary>
	/// Skips the validators and the isChanging lock and hides nothing. If a pass is already
	/// running, the type joins it and onComplete fires when that pass ends.
	/// </summary>
	public void AddScene<T> (OnFinishLoadingOnce onComplete = null, object sceneParam = null, bool changeMainScene = false) where T : SceneRootBase {
		System.Type sceneType = typeof(T);

		_onFinishLoadingOnce += onComplete;
		if(changeMainScene) {
			_onFinishLoadingOnce += ()=>{
				if(!_isCanceledLoading) {
					_mainSceneHistory.AddLast(sceneType);
					if(_mainSceneHistory.Count > _maxMainSceneHistoryCount) {
						_mainSceneHistory.RemoveFirst();
					}

					currentMainScene = sceneType;
				}
			};
		}
		
		StartCoroutine(ActivateScene(sceneType, sceneParam));
	}

	private System.Type _currentMainScene;

	/// <summary>
	/// ローディングを取り消す　取り消す為には、LoadingやBackendLoadingが true　でなければならない
	/// </summary>
	/// <param name="onComplete">On complete.</param>
	public void CancelLoading (OnFinishCancelOnce  onComplete = null) {
		// This only sets the flag. The running pass stops at its next check, and onComplete fires
		// at the end of ActivateScene once the queues are cleared.
		if(isLoading || isBackendLoading) {
			Debug.Log("loading canceled");
			_isCanceledLoading = true;
			_onFinishCancelOnce += onComplete;
		} else if(onComplete != null) {
			onComplete();
		}
	}

	public GameObject GetSceneObject(System.Type sceneType) {
		if(!_sceneRoots.ContainsKey(sceneType)) return null;

		SceneRootBase scene = _sceneRoots[sceneType];
		return scene.gameObject;
	}

	public void RemoveScene<T> (bool isChangeScene = false) where T : SceneRootBase {
		RemoveScene(typeof(T), isChangeScene);
	}

	public void RemoveScene (System.Type sceneType, bool isChangeScene = false) {
		if(!_sceneRoots.ContainsKey(sceneType)) return;

		SceneRootBase scene = _sceneRoots[sceneType];
		// Hidden scenes are left as they are; only active ones are asked to remove themselves.
		if(scene.gameObject.activeSelf) scene.Remove(isChangeScene);
	}

	public void RemoveScene(string sceneName, bool isChangeScene = false){
		System.Type t = System.Type.GetType(sceneName);
		if(t != null && typeof(SceneRootBase).IsAssignableFrom(t)) {
			RemoveScene(t, isChangeScene);
		} else {
			Debug.LogWarning(sceneName + " is not SceneRootBase");
		}
	}

	/// <summary>
	/// シーンを隠す
	/// </summary>
	public void HideScene (System.Type sceneType) {
		if(!_sceneRoots.ContainsKey(sceneType)) return;

		// Preformat is sent to the whole hierarchy before deactivation; objects without that
		// method are skipped.
		_sceneRoots[sceneType].gameObject.BroadcastMessage("Preformat", SendMessageOptions.DontRequireReceiver);
		_sceneRoots[sceneType].gameObject.SetActive(false);
	}

	/// <summary>
	/// シーンを破棄
	/// </summary>
	public void DestroyScene (System.Type sceneType) {
		if(!_sceneRoots.ContainsKey(sceneType)) return;

		SceneRootBase scene = _sceneRoots[sceneType];
		_sceneRoots[sceneType].gameObject.BroadcastMessage("Preformat", SendMessageOptions.DontRequireReceiver);
		// The entry is removed at once, so lookups return null immediately even though the object
		// is destroyed later.
		_sceneRoots.Remove(sceneType);
		UnityEngine.GameObject.Destroy(scene.gameObject);
	}

	/// <summary>
	/// シーンが遷移中での開始待ちを開始
	/// </summary>
	public void WaitStartScene () {
		// Each call must be matched by CancelWaitStartScene; until it is, the current pass cannot
		// finish.
		_waitingStartSceneCount++;
	}
	
	/// <summary>
	/// WaitStartSceneでの遷移待ちをやめる
	/// </summary>
	public void CancelWaitStartScene (){
		_waitingStartSceneCount--;
	}
	
	/// <summary>
	/// そのシーンへ2回以上呼ばれたら実行されるようにする
	/// </summary>
	public void AddReloadableScene<T>() where T : SceneRootBase {
		_reloadableSceneSet.Add(typeof(T));
	}

	/// <summary>
	/// シーンを変える直前に呼ばれる関数
	/// </summary>
	public void AddOnStartChangeScene(OnStartChangeScene onStartChangeScene){
		_onStartChangeScene += onStartChangeScene;
	}

	/// <summary>
	/// シーンを変えた直後に呼ばれる関数
	/// </summary>
	public void AddOnFinishChangeScene(OnFinishChangeScene onFinishChangeScene){
		_onFinishChangeScene += onFinishChangeScene;
	}

	public void RemoveOnStartChangeScene(OnStartChangeScene onStartChangeScene){
		_onStartChangeScene -= onStartChangeScene;
	}
	
	public void RemoveOnFinishChangeScene(OnFinishChangeScene onFinishChangeScene){
		_onFinishChangeScene -= onFinishChangeScene;
	}

	/// <summary>
	/// シーンを読み込み始める直前に呼ばれる関数
	/// </summary>
	public void AddOnStartLoading(OnStartLoading onStartLoading){
		_onStartLoading += onStartLoading;
	}

	/// <summary>
	/// シーンが完成直前に呼ばれる関数
	/// </summary>
	public void AddOnFinishLoading(OnFinishLoading onFinishLoading){
		_onFinishLoading += onFinishLoading;
	}

	public void AddOnValidateChangeScene(OnValidateChangeScene onValidateChangeScene){
		_onValidateChangeScene += onValidateChangeScene;
	}


	public void RemoveOnValidateChangeScene(OnValidateChangeScene onValidateChangeScene)
	{
		_onValidateChangeScene -= onValidateChangeScene;
	}


	public void AddOnCleanResources(OnCleanResources onCleanResources) {
		_onCleanResources += onCleanResources;
	}

	public void RemoveOnValidateChangeScene(OnCleanResources onCleanResources){
		_onCleanResources -= onCleanResources;
	}

	/// <summary>
	///  ここでシーンの切り替えを行っている
	/// </summary>
	IEnumerator ActivateScene(Type mainSceneType, object sceneParam = null){

		// A type already in the current pass is ignored.
		if(_activatingSceneSet.Add(mainSceneType)) {
			_loadTargetSceneStack.Push(mainSceneType);
		} else {
			yield break;
		}

		if(sceneParam != null) _sceneParams.Add(mainSceneType, sceneParam);

		// Another pass is running. Its loop pops this type from the stack, so this coroutine stops
		// here.
		if(_activatingSceneSet.Count > 1) yield break;

		if(_onStartLoading != null) _onStartLoading();
			
		int asyncCounter = 0;
		HashSet<SceneRootBase> newSceneRootSet = new HashSet<SceneRootBase>();
		
		// The inner loop repeats until no InitAsync is pending and no waits remain. The outer loop
		// ends when all three queues are empty or the pass is canceled.
		while(true) {
			do {
				// これから読み込むシーンを登録
				while(_loadTargetSceneStack.Count > 0) {
					System.Type sceneType = _loadTargetSceneStack.Pop();

					if(!_sceneRoots.ContainsKey(sceneType)) {
						StartCoroutine(LoadScene(sceneType));
					}
					
					_loadingSceneList.Add(sceneType);
				}
				
				// 読み込み終えたシーンからリソースの取得を開始
				for(int i = 0; i < _loadingSceneList.Count; i++) {
					SceneRootBase sceneRoot = GetScene(_loadingSceneList[i]);
					if(sceneRoot == null) continue;

					if(!sceneRoot.gameObject.activeSelf) {
						sceneRoot.gameObject.SetActive(true);
						newSceneRootSet.Add(sceneRoot);
						_activatingSceneList.Add(sceneRoot);
					}

					foreach(Type relativeSceneType in sceneRoot.GetRelativeScenes()) {
						if(_activatingSceneSet.Add(relativeSceneType)) {
							_loadTargetSceneStack.Push(relativeSceneType);
						}
					}

					_loadingSceneList.RemoveAt(i);
					i--;
				}
				
				// リソースの取得が終了したシーンを初期化（ここに来る時点でリソースの取得が行われている場合があるので先に済ましたシーンを初期化）
				for(int i = 0; i < _activatingSceneList.Count; i++) {
					SceneRootBase sceneRoot = _activatingSceneList[i];
					// Roots not yet initialized stay in the list and are retried on a later
					// iteration.
					if(!sceneRoot.isInitialized) continue;

					object param = null;
					if(_sceneParams.TryGetValue(sceneRoot.GetType(), out param)){
						sceneRoot.InitWithParam(param);
					}

					asyncCounter++;
					sceneRoot.InitAsync(()=>{
						asyncCounter--;
					});

					if(sceneRoot.alwaysCallStartScene) {
						newSceneRootSet.Add(sceneRoot);
					}
					
					_activatingSceneList.RemoveAt(i);
					i--;
				}
				
				// 初期化を行い終えたので、次のフレームで同期部分が終わったかどうかを確認できるようにする
				if(_loadTargetSceneStack.Count == 0) {
					yield return null;
				}

			} while(asyncCounter > 0 || _waitingStartSceneCount > 0);

			if(_loadTargetSceneStack.Count <= 0 && _loadingSceneList.Count <= 0 && _activatingSceneList.Count <= 0) break;
			if(_isCanceledLoading) break;
		}

		// The main type is set only around the StartScene calls, so StartScene code can read which
		// pass started it.
		currentLoadingScene = mainSceneType;

		if(!_isCanceledLoading) {
			// 読み込み完了
			foreach(SceneRootBase sceneRoot in newSceneRootSet) {
				sceneRoot.StartScene();
			}
		}

        currentLoadingScene = null;

		// Once-callbacks fire even on cancel; each one checks _isCanceledLoading itself, which is
		// still set at this point. Clearing the list leaves the next pass starting empty.
		if(_onFinishLoadingOnce != null) {
			_onFinishLoadingOnce();
			_onFinishLoadingOnce = null;
		}

		if(_onFinishLoading != null) _onFinishLoading();

		_sceneParams.Clear();
		
		// Clearing the set makes isLoading false while background loading runs.
		List<Type> activatedScenes = new List<Type>(_activatingSceneSet);
		_activatingSceneSet.Clear();

		// 裏で読み込むシーンを登録しに行く
		foreach(Type activatedScene in activatedScenes) {
			if(!_sceneRoots.ContainsKey(activatedScene)) continue;

			foreach(Type linkedSceneType in _sceneRoots[activatedScene].GetLinkedScenes()) {
				_backendLoadingSceneStack.Push(linkedSceneType);
			}
		}

		//　裏で読み込み開始
		while(_backendLoadingSceneStack.Count > 0 && !_isCanceledLoading) {
			System.Type linkedSceneType = _backendLoadingSceneStack.Pop();

			if(_sceneRoots.ContainsKey(linkedSceneType)) continue;

			yield return StartCoroutine(LoadScene(linkedSceneType));
			if(!_sceneRoots.ContainsKey(linkedSceneType)) continue;

			foreach(Type linkedSceneOfRelativeScene in _sceneRoots[linkedSceneType].GetRelativeScenes()) {
				_backendLoadingSceneStack.Push(linkedSceneOfRelativeScene);
			}
		}
		
		// Clearing every queue here keeps leftovers from a canceled pass out of the next one.
		if(_isCanceledLoading) {
			_loadTargetSceneStack.Clear();
			_loadingSceneList.Clear();
			_activatingSceneList.Clear();
			_backendLoadingSceneStack.Clear();

			_isCanceledLoading = false;

			if(_onFinishCancelOnce != null) {
				_onFinishCancelOnce();
				_onFinishCancelOnce = null;
			}
		}

		// 後始末
		if(_sceneRoots.ContainsKey(mainSceneType) && _sceneRoots[mainSceneType].triggerGC) {
			yield return new WaitForEndOfFrame();
			CleanResources();
		}
	}


	public void CleanResources() {
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		if(_onCleanResources != null) _onCleanResources();
	}

	/// <summary>
	/// シーンを呼んであげる
	/// </summary>
	IEnumerator LoadScene(System.Type sceneType) {
		// Concurrent requests for the same type wait here and then find it registered, so only one
		// load happens.
		while(_loadingSceneSet.Contains(sceneType)) {
			yield return null;
		}

		if(_sceneRoots.ContainsKey(sceneType)) {
			yield break;
		}
		
		_loadingSceneSet.Add(sceneType);
		
		// The Unity scene must be named exactly like the root class.
		yield return Application.LoadLevelAdditiveAsync(sceneType.Name);
		
		_loadingSceneSet.Remove(sceneType);
		
		SceneRootBase sceneRoot = FindSceneRoot(sceneType);
		
		if(sceneRoot != null) {
			_sceneRoots[sceneRoot.GetType()] = sceneRoot;
		} else {
			Debug.LogError("failed to load " + sceneType.Name);
		}
		
		yield break;
	}

	SceneRootBase FindSceneRoot(System.Type sceneType) {
		SceneRootBase target = null;
		UnityEngine.Object[] sceneRoots = Resources.FindObjectsOfTypeAll(sceneType);
		foreach(System.Object obj in sceneRoots) {
			// Only an exact type match is accepted; subclasses of sceneType are passed over.
			if(obj.GetType() == sceneType) {
				target = obj as SceneRootBase;
				break;
			}
		}
		return target;
	}

	/// <summary>
	/// 指定したシーンがアクティブになっているかどうか
	/// </summary>
	public bool IsActive<T> () where T : SceneRootBase {
		return IsActive (typeof(T));
	}

	public bool IsActive (System.Type sceneType) {
		SceneRootBase scene = null;
		
		_sceneRoots.TryGetValue(sceneType, out scene);
		
		// Checks activeSelf only, so a root whose own object is active counts as active even if a
		// parent is inactive.
		return  scene != null && scene.gameObject.activeSelf;
	}
	
	/// <summary>
	/// 指定したシーンを取得
	/// </summary>
	public SceneRootBase GetScene (System.Type sceneType) {
		SceneRootBase scene = null;
		
		_sceneRoots.TryGetValue(sceneType, out scene);
		
		return scene;
	}
	
	public T GetScene<T> () where T : SceneRootBase {
		SceneRootBase scene = GetScene(typeof(T));
		return scene != null ? scene as T : default(T);
	}

	public T GetActiveScene <T>() where T : SceneRootBase {
		var scene = GetScene<T>();
		if(scene != null && scene.gameObject.activeSelf) {
			return scene;
		}
		return default(T);
	}
}
