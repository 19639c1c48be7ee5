/*
 * Base for per-character actions in a rollback simulation; it caches the player and transform and
 * replaces Unity timers and object creation with frame-stamped versions that LoadState can undo.
 * Invoke schedules a delegate for a later frame. Executed or cancelled entries stay in
 * _cancelledInvoke for RollbackFrameLimit frames, so rewinding to or before their frame queues
 * them again. Instantiate and Destroy move instances between a live list and an inactive pool for
 * each source object, and stamp frames so LoadState can hide instances created after the restored
 * frame and revive ones destroyed after it. Derived classes must call base.__RB__FixedUpdate and
 * base.LoadState for this to happen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Beltelio;

public abstract class BaseAction : MonoBehaviour, IRollback {

	//Invoke data
	private struct RollbackInvoke
	{
		public RollbackInvoke(int registerFrame , int invokeFrame , Action action)
		{
			RegisterFrame = registerFrame;
			ExecuteFrame = invokeFrame;
			ExecuteAction = action;
			// A CancelFrame of -1 marks an entry that is still pending.
			CancelFrame = -1;
		}
		
		public int RegisterFrame;
		public int ExecuteFrame;
		public Action ExecuteAction;

		public int CancelFrame;
	}

	private struct RollbackInstancePool
	{
		public RollbackInstancePool(UnityEngine.Object instance) : this(instance , -1 , -1){}
		
		public RollbackInstancePool(UnityEngine.Object instance , int instantiateFrameStamp , int destroyFrameStamp)
		{
			Instance = instance;
			// Holds the component's object for a MonoBehaviour, the object itself for a
			// GameObject, and null for any other asset, which is why callers check for null.
			gameObject = (instance as MonoBehaviour) != null ? (instance as MonoBehaviour).gameObject : instance as GameObject;
			
			InstantiateFrameStamp = instantiateFrameStamp;
			DestroyFrameStamp = destroyFrameStamp;
		}
		
		public UnityEngine.Object Instance;
		public GameObject gameObject;
		
		public int InstantiateFrameStamp;
		public int DestroyFrameStamp;
	}

	public BasePlayer Player
	{
		get;
		private set;
	}
	
	private Transform _transformCache;

	/// <summary>
	/// Hides Component.transform with the value cached in Awake; it is null before Awake runs.
	/// </summary>
	public new Transform transform
	{
		get
		{
			return _transformCache;
		}
	}
	
	private List<RollbackInvoke> _invokeCache;
	private List<RollbackInvoke> _futureInvoke;
	private List<RollbackInvoke> _cancelledInvoke;

	/// <summary>
	/// Keyed by the source object passed to Instantiate: _pooledObjects holds inactive instances
	/// ready for reuse, and _releasedObjects holds live ones.
	/// </summary>
	private Dictionary<UnityEngine.Object , List<RollbackInstancePool>> _pooledObjects = new Dictionary<UnityEngine.Object , List<RollbackInstancePool>>();
	private Dictionary<UnityEngine.Object , List<RollbackInstancePool>> _releasedObjects = new Dictionary<UnityEngine.Object , List<RollbackInstancePool>>();

	/// <summary>
	/// Static, so name suffixes are unique across all actions.
	/// </summary>
	private static int _serialNumber = 0;

	protected virtual void Awake()
	{
		_transformCache = this.gameObject.GetComponent<Transform>();
		Player = base.GetComponent<BasePlayer>();

		_invokeCache = new List<RollbackInvoke>();
		_futureInvoke = new List<RollbackInvoke>();
		_cancelledInvoke = new List<RollbackInvoke>();
	}

	protected virtual void Start()
	{
	}
	
	internal virtual void OnRollbackFinished()
	{
	}

	internal virtual void __RB__FixedUpdate()
	{
		CheckInvokeTimer();
	}

	internal virtual void __RB__FixedLateUpdate()
	{
	}

	public virtual void SaveState(ByteStream writeOnlyData)
	{
	}
	
	public virtual void LoadState(ByteStream readOnlyData)
	{
		CheckInstancesValidity();
		// Entries registered after the restored frame belong to the discarded future.
		_invokeCache.RemoveAll(t => t.RegisterFrame > Global.frameCount);
		_cancelledInvoke.RemoveAll(t => t.RegisterFrame > Global.frameCount);
	}
	
	public abstract void DebugState(List<object> list);

	public void Invoke(Action action , float time)
	{
		int currentFrame = Global.frameCount;

		// Seconds become whole frames by truncation: 0.25 s at a 0.02 s step gives (int)12.5 = 12
		// frames ahead.
		int invokeFrame = currentFrame + (int)(time / Global.fixedDeltaTime);
		_invokeCache.Add(new RollbackInvoke(currentFrame , invokeFrame , action));
	}

	/// <summary>
	/// Removes every entry whose delegate is equal and keeps each as cancelled, so a rollback can
	/// restore it.
	/// </summary>
	public void CancelInvoke(Action action)
	{
		for(int i = 0 ; i < _invokeCache.Count ; )
		{
			if(_invokeCache[i].ExecuteAction == action)
			{
				var cancelledInvoke = _invokeCache[i];
				_invokeCache.RemoveAt(i);
				CancelInvokeInternal(cancelledInvoke);
			}
			else
			{
				++i;
			}
		}
	}

	private void CancelInvokeInternal(RollbackInvoke cancelledInvoke)
	{
		cancelledInvoke.CancelFrame = Global.frameCount;
		_cancelledInvoke.Add(cancelledInvoke);
	}

	private void CheckCancelledInvoke()
	{
		for(int i = 0 ; i < _cancelledInvoke.Count ; )
		{
			// Entries older than the rollback window can never be restored, so they are dropped.
			// When the frame has rewound to or before the cancel frame, the entry returns to
			// _invokeCache with CancelFrame cleared.
			if(Global.frameCount - _cancelledInvoke[i].CancelFrame > RollbackManager.Instance.RollbackFrameLimit)
			{
				_cancelledInvoke.RemoveAt(i);
				continue;
			}
			else if(Global.frameCount <= _cancelledInvoke[i].CancelFrame)
			{
				var cancel = _cancelledInvoke[i];
				cancel.CancelFrame = -1;
				_invokeCache.Add(cancel);
				_cancelledInvoke.RemoveAt(i);
				continue;
			}

			++i;
		}
	}

	private void CheckInvokeTimer()
	{
		// Restoring first lets a re-queued entry that is already due run again in this same pass.
		CheckCancelledInvoke();

		for(int i = 0 ; i < _invokeCache.Count ; )
		{
			if(_invokeCache[i].ExecuteFrame <= Global.frameCount)
			{
				var invoke = _invokeCache[i];
				_invokeCache.RemoveAt(i);
				invoke.ExecuteAction();

				// Executed entries are recorded like cancelled ones, so replaying their frame runs
				// them again.
				CancelInvokeInternal(invoke);
			}else
				++i;
		}
	}
	
	//Instance methods
	public UnityEngine.Object Instantiate(UnityEngine.Object obj)
	{
		return Instantiate(obj , Vector3.zero , Quaternion.identity);
	}

	public UnityEngine.Object Instantiate(UnityEngine.Object obj , Vector3 position , Quaternion rotatation)
	{
		return PooledInstantiate(obj , position , rotatation);
	}

	public void Destroy(UnityEngine.Object obj)
	{
		PooledDestroy(obj);
	}

	/// <summary>
	/// Taking an instance stamped with the current frame lets a re-simulated frame get back the
	/// same object it got before the rollback.
	/// </summary>
	private UnityEngine.Object PooledInstantiate(UnityEngine.Object obj , Vector3 position , Quaternion rotation)
	{
		List<RollbackInstancePool> poolList = null;
		if(_pooledObjects.TryGetValue(obj , out poolList) == false)
		{
			poolList = new List<RollbackInstancePool>();
			_pooledObjects[obj] = poolList;
		}

		bool isCreateInstance = false;
		if(poolList.Count == 0)
		{
			// The call is qualified because an unqualified Instantiate here would bind to this
			// class's overload and call itself.
			var createdObj = UnityEngine.Object.Instantiate(obj , position , rotation);
			var pool = new RollbackInstancePool(createdObj);
			poolList.Add(pool);
			if(pool.gameObject != null)
			{
				pool.gameObject.name = pool.gameObject.name + (_serialNumber ++);
				pool.gameObject.transform.parent = Singleton<SceneManager>.Instance.GetScene<GameScene>().transform;
			}
			isCreateInstance = true;
		}

		var instancePos = poolList.FindIndex(t => t.InstantiateFrameStamp == Global.frameCount);
		if(instancePos < 0)
			instancePos = 0;

		var instancePool = poolList[instancePos];
		poolList.RemoveAt(instancePos);

		instancePool.InstantiateFrameStamp = Global.frameCount;
		instancePool.DestroyFrameStamp = -1;

		if(instancePool.gameObject != null)
		{
			instancePool.gameObject.transform.position = position;
			instancePool.gameObject.transform.rotation = rotation;

			// A fresh instance already ran Awake when it was created; a reused one is reactivated
			// and sent Awake again to reinitialise it.
			if(isCreateInstance == false)
			{
				instancePool.gameObject.SetActive(true);
				instancePool.gameObject.SendMessage("Awake" , SendMessageOptions.DontRequireReceiver);
			}
		}

		List<RollbackInstancePool> liveList = null;
		if(_releasedObjects.TryGetValue(obj , out liveList) == false)
		{
			liveList = new List<RollbackInstancePool>();
			_releasedObjects[obj] = liveList;
		}
		liveList.Add(instancePool);
		
		return instancePool.Instance;
	}

	/// <summary>
	/// An object that is not in any live list is left unchanged.
	/// </summary>
	private void PooledDestroy(UnityEngine.Object obj)
	{
		foreach(var key in _releasedObjects.Keys)
		{
			var liveList = _releasedObjects[key];

			var instancePos = liveList.FindIndex(t => t.Instance == obj);
			if(instancePos < 0)
				continue;

			var instancePool = liveList[instancePos];
			if(instancePool.Instance == obj)
			{
				instancePool.DestroyFrameStamp = Global.frameCount;
				_pooledObjects[key].Add(instancePool);

				if(instancePool.gameObject != null)
					instancePool.gameObject.SetActive(false);

				liveList.RemoveAt(instancePos);
				break;
			}
		}
	}

	private void CheckInstancesValidity()
	{
		// Live instances created after Global.frameCount go back to the pool inactive.
		foreach(var key in _releasedObjects.Keys)
		{
			var liveList = _releasedObjects[key];
			for(int i = 0 ; i < liveList.Count ; )
			{
				if(liveList[i].InstantiateFrameStamp > Global.frameCount)
				{
					Bury(key , i);
				}
				else
				{
					++ i;
				}
			}
		}

		// Pooled instances destroyed after Global.frameCount return to the live list active.
		foreach(var key in _pooledObjects.Keys)
		{
			var destroyedList = _pooledObjects[key];
			for(int i = 0 ; i < destroyedList.Count ; )
			{
				if(destroyedList[i].DestroyFrameStamp > Global.frameCount)
				{
					Revive(key , i);
				}
				else
				{
					++ i;
				}
			}
		}
	}

	private void Bury(UnityEngine.Object key , int instancePos)
	{
		var instance = _releasedObjects[key][instancePos];
		_releasedObjects[key].RemoveAt(instancePos);

		_pooledObjects[key].Add(instance);

		if(instance.gameObject != null)
			instance.gameObject.SetActive(false);
	}

	private void Revive(UnityEngine.Object key , int instancePos)
	{
		var instance = _pooledObjects[key][instancePos];
		_pooledObjects[key].RemoveAt(instancePos);
		
		_releasedObjects[key].Add(instance);
		
		if(instance.gameObject != null)
			instance.gameObject.SetActive(true);
	}
}
