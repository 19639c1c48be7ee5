// Part of the Play Games stand-in: the platform's answers wait here and run on the main thread from the
// frame loop (a hidden behaviour on a GameObject made on first use), one frame after they were queued.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayGames
{
	internal class Callbacks : MonoBehaviour
	{
		static Callbacks _instance;
		readonly List<KeyValuePair<int, Action>> _queue = new List<KeyValuePair<int, Action>>();

		internal static void Enqueue(Action action)
		{
			if (_instance == null)
			{
				var go = new GameObject("PlayGamesCallbacks");
				UnityEngine.Object.DontDestroyOnLoad(go);
				_instance = go.AddComponent<Callbacks>();
			}
			_instance._queue.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
		}

		void Update()
		{
			var due = _queue.FindAll(entry => entry.Key < Time.frameCount);
			_queue.RemoveAll(entry => entry.Key < Time.frameCount);
			foreach (var entry in due)
				entry.Value();
		}
	}
}
