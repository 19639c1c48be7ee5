using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The fight's way to the network: keeps the message listeners and hands them, and what they
/// send, to the current real-time session (ApplicationLogic.RtmpSession). Start binds the
/// listeners to the session of the match about to be fought; Stop unbinds them.
/// </summary>
public class NetworkManager : NetworkMessageHander
{
	private static NetworkManager _instance;

	private List<IMessageListener> _listeners = new List<IMessageListener>();
	private RealtimeSession _session;

	public static NetworkManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new NetworkManager();
			}
			return _instance;
		}
	}

	// A clock both sides of the time sync read, in seconds.
	public static float time
	{
		get { return Time.realtimeSinceStartup; }
	}

	// True while a started session is connected to a rival.
	public static bool IsAvailable
	{
		get { return Instance._session != null && Instance._session.IsConnected; }
	}

	public void Start()
	{
		Stop();
		_session = ApplicationLogic.Instance.RtmpSession;
		if (_session == null) return;
		foreach (IMessageListener listener in _listeners)
		{
			_session.RegisterListener(listener);
		}
	}

	public void Stop()
	{
		if (_session == null) return;
		foreach (IMessageListener listener in _listeners)
		{
			_session.RemoveListener(listener);
		}
		_session = null;
	}

	public void RegisterListener(IMessageListener listener)
	{
		if (_listeners.Contains(listener)) return;
		_listeners.Add(listener);
		if (_session != null)
		{
			_session.RegisterListener(listener);
		}
	}

	public void RemoveListener(IMessageListener listener)
	{
		_listeners.Remove(listener);
		if (_session != null)
		{
			_session.RemoveListener(listener);
		}
	}

	public void SendMessage(IMessageListener source, bool isReliable, byte[] data)
	{
		if (_session != null)
		{
			_session.SendMessage(source, isReliable, data);
		}
	}

	// Every packet from the session passes here; nothing more is done with it.
	public void OnMessageReceived()
	{
	}
}
