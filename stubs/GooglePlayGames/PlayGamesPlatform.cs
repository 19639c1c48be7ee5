// Stand-in for Play Games' PlayGamesPlatform (headless). Sign-in: an interactive sign-in succeeds as the
// local player named by the setting GAME_PLAYER (default "player1") and is remembered in the data folder;
// a silent one succeeds only for a remembered player; SignOut forgets. Cloud save keeps each state slot in
// a file per player under the data folder, or under the folder GAME_CLOUD_DIR names, which several data
// folders (devices) may share. Each slot has a revision; a device that saves over a slot whose revision
// changed since it last loaded or saved it gets OnStateConflict with both versions, and the merged answer
// is kept. Scores and achievements are kept in memory and logged. Every answer comes on a later frame,
// on the main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		static PlayGamesPlatform _instance;

		string _userId, _userName;
		InvitationReceivedDelegate _invitationDelegate;
		readonly Dictionary<string, long> _scores = new Dictionary<string, long>();
		readonly Dictionary<string, double> _progress = new Dictionary<string, double>();
		readonly Dictionary<string, int> _steps = new Dictionary<string, int>();
		readonly RealTimeMultiplayerClient _realTime = new RealTimeMultiplayerClient();
		readonly Dictionary<int, int> _seenRevision = new Dictionary<int, int>();

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (_instance == null)
					_instance = new PlayGamesPlatform();
				return _instance;
			}
		}

		public static void Activate()
		{
			_instance = Instance;
		}

		public RealTimeMultiplayerClient RealTime
		{
			get { return _realTime; }
		}

		static string SignInFile
		{
			get { return Path.Combine(Engine.DataDir, "PlayGamesSignIn.txt"); }
		}

		public void Authenticate(Action<bool> callback, bool silent)
		{
			string name = null;
			if (IsAuthenticated())
				name = _userName;
			else if (!silent)
				name = Environment.GetEnvironmentVariable("GAME_PLAYER") ?? "player1";
			else if (File.Exists(SignInFile))
				name = File.ReadAllText(SignInFile).Trim();

			Callbacks.Enqueue(() => {
				if (name != null && !IsAuthenticated())
				{
					Directory.CreateDirectory(Engine.DataDir);
					File.WriteAllText(SignInFile, name);
					_userName = name;
					// A stable id made from the name, in the form of a Play Games player id.
					var hash = SHA256.HashData(Encoding.UTF8.GetBytes(name));
					_userId = "g" + BitConverter.ToUInt64(hash, 0).ToString("D20");
				}
				Debug.Log(string.Format("[PlayGames] Sign-in ({0}): {1}", silent ? "silent" : "interactive",
					name != null ? "signed in as " + _userName : "no player remembered"));
				if (callback != null)
					callback(name != null);
			});
		}

		public bool IsAuthenticated()
		{
			return _userId != null;
		}

		public string GetUserId()
		{
			return _userId;
		}

		public string GetUserDisplayName()
		{
			return _userName;
		}

		public void SignOut()
		{
			Debug.Log("[PlayGames] Signed out " + _userName);
			_userId = null;
			_userName = null;
			File.Delete(SignInFile);
		}

		string SlotFile(int slot)
		{
			string shared = Environment.GetEnvironmentVariable("GAME_CLOUD_DIR");
			string cloud = string.IsNullOrEmpty(shared) ? Path.Combine(Engine.DataDir, "PlayGamesCloud") : shared;
			return Path.Combine(cloud, _userId, "slot" + slot);
		}

		// How many times the slot was written, kept beside it.
		int Revision(int slot)
		{
			int revision;
			string file = SlotFile(slot) + ".rev";
			return File.Exists(file) && int.TryParse(File.ReadAllText(file), out revision) ? revision : 0;
		}

		/// <summary>An empty slot loads as success with null data.</summary>
		public void LoadState(int slot, OnStateLoadedListener listener)
		{
			Callbacks.Enqueue(() => {
				bool ok = IsAuthenticated();
				byte[] data = ok && File.Exists(SlotFile(slot)) ? File.ReadAllBytes(SlotFile(slot)) : null;
				if (ok)
					_seenRevision[slot] = Revision(slot);
				listener.OnStateLoaded(ok, slot, data);
			});
		}

		public void UpdateState(int slot, byte[] data, OnStateLoadedListener listener)
		{
			Callbacks.Enqueue(() => {
				bool ok = IsAuthenticated();
				if (ok)
				{
					Directory.CreateDirectory(Path.GetDirectoryName(SlotFile(slot)));
					int revision = Revision(slot), seen;
					if (File.Exists(SlotFile(slot)) && (!_seenRevision.TryGetValue(slot, out seen) || seen != revision))
					{
						Debug.Log(string.Format("[PlayGames] Cloud slot {0} changed on another device (revision {1}): merging", slot, revision));
						data = listener.OnStateConflict(slot, data, File.ReadAllBytes(SlotFile(slot)));
					}
					File.WriteAllBytes(SlotFile(slot), data);
					File.WriteAllText(SlotFile(slot) + ".rev", (revision + 1).ToString());
					_seenRevision[slot] = revision + 1;
				}
				listener.OnStateSaved(ok, slot);
			});
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			bool ok = IsAuthenticated();
			if (ok)
			{
				long best;
				if (!_scores.TryGetValue(board, out best) || score > best)
					_scores[board] = score;
				Debug.Log(string.Format("[PlayGames] Score {0} posted to leaderboard {1} (best {2})", score, board, _scores[board]));
			}
			Callbacks.Enqueue(() => callback(ok));
		}

		public void ReportProgress(string achievementId, double progress, Action<bool> callback)
		{
			bool ok = IsAuthenticated();
			if (ok)
			{
				double old;
				_progress.TryGetValue(achievementId, out old);
				_progress[achievementId] = Math.Max(old, progress);
				Debug.Log(string.Format("[PlayGames] Achievement {0}: {1}", achievementId, _progress[achievementId] >= 100 ? "unlocked" : _progress[achievementId] + "%"));
			}
			Callbacks.Enqueue(() => callback(ok));
		}

		public void IncrementAchievement(string achievementId, int steps, Action<bool> callback)
		{
			bool ok = IsAuthenticated();
			if (ok)
			{
				int old;
				_steps.TryGetValue(achievementId, out old);
				_steps[achievementId] = old + steps;
				Debug.Log(string.Format("[PlayGames] Achievement {0}: {1} steps", achievementId, _steps[achievementId]));
			}
			Callbacks.Enqueue(() => callback(ok));
		}

		public void ShowLeaderboardUI()
		{
			foreach (var score in _scores)
				Debug.Log(string.Format("[PlayGames] Leaderboard {0}: {1} {2}", score.Key, _userName, score.Value));
			Debug.Log(string.Format("[PlayGames] Leaderboards shown ({0})", _scores.Count));
		}

		public void ShowLeaderboardUI(string board)
		{
			long score;
			Debug.Log(string.Format("[PlayGames] Leaderboard {0} shown: {1}", board,
				_scores.TryGetValue(board, out score) ? _userName + " " + score : "no score"));
		}

		public void ShowAchievementsUI()
		{
			foreach (var progress in _progress)
				Debug.Log(string.Format("[PlayGames] Achievement {0}: {1}%", progress.Key, progress.Value));
			foreach (var steps in _steps)
				Debug.Log(string.Format("[PlayGames] Achievement {0}: {1} steps", steps.Key, steps.Value));
			Debug.Log(string.Format("[PlayGames] Achievements shown ({0})", _progress.Count + _steps.Count));
		}

		/// <summary>Kept; an invitation from the other player (RealTime) is handed to it.</summary>
		public void RegisterInvitationDelegate(InvitationReceivedDelegate deleg)
		{
			_invitationDelegate = deleg;
		}

		internal void InvitationReceived(Invitation invitation)
		{
			if (_invitationDelegate != null)
				_invitationDelegate(invitation, false);
		}
	}
}
