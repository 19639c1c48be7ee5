/*
 * Relays animation events up the hierarchy as SendMessageUpwards calls, splitting each event
 * string "name:param" into a method name and a string argument. Outside a rollback, events are
 * queued and flushed in the next FixedUpdate, so they run on the physics step; during a rollback
 * they are sent at once.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Animatorの通知を親に転送する。
/// </summary>
public class AnimatorEventFowarder : MonoBehaviour
{
	public Vector3 HeadOriginPos
	{
		get { return _headOrigin.transform.position; }
	}
	
	void Awake()
	{
		Transform face = transform.Find("metarig/hips_main/hips/spine/chest/neck/head/face");
		_headOrigin = new GameObject();
		_headOrigin.transform.parent = transform;
		_headOrigin.transform.position = face.position;
	}

	void FixedUpdate()
	{
		foreach (AnimatorEvent nextEvent in _cachedEvents)
		{
			SendMessageUpwards(nextEvent.func, nextEvent.param, SendMessageOptions.DontRequireReceiver);
		}

		_cachedEvents.Clear();
	}

	public void FireEvent(string val)
	{
		// An event with no colon, or with more than one colon, gets an empty parameter.
		string[] strs = val.Split(new char[]{':'});

		string func = strs[0];
		string param = (strs.Length == 2) ? strs[1] : string.Empty;

		if (RollbackManager.IsRollback)
		{
			SendMessageUpwards(func, param, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			_cachedEvents.Add(new AnimatorEvent(func, param));
		}
	}

	private struct AnimatorEvent
	{
		public string func;
		public string param;

		public AnimatorEvent(string func, string param)
		{
			this.func = func;
			this.param = param;
		}
	}

	private GameObject	_headOrigin;
	private List<AnimatorEvent> _cachedEvents = new List<AnimatorEvent>();
}
