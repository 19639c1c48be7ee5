/*
 * Exercises the framework's asset bundle loads, cancels and download errors, logging, utilities,
 * dev tools, rollback, scene changes and the prefab cache, with each test body run inside
 * Play.Fresh. Tests that need bundles start a Server in a using block, pass its Url into the run,
 * and call Play.Boot(args[0]) before AssetBundleDatabase.Set registers a bundle name, version and
 * URL. Every load returns an Operation that Done waits on by stepping Play until IsCompleted, so
 * Result and Status are read only after completion. Root reaches the LaunchScene through the
 * SceneManager singleton and gives loads a scene that holds their references.
 */
using System;
using System.Collections;
using System.IO;
using Beltelio;
using Beltelio.Assets;
using Beltelio.Collections;
using Beltelio.Util;
using UnityEngine;
using Xunit;

// The framework's calls as a caller makes them: asset bundles from the stand-in server through a
// scene root, the logs, the utilities.
public class FrameworkTests
{
	/// <summary>
	/// A getter rather than a stored field, so each access asks the current SceneManager instance
	/// again instead of keeping one from an earlier run.
	/// </summary>
	static LaunchScene Root { get { return Singleton<SceneManager>.Instance.GetScene<LaunchScene>(); } }

	/// <summary>
	/// Returns the same operation it was given, typed as T, so a caller can chain .Result or
	/// .Status on the concrete load type straight after the wait.
	/// </summary>
	static T Done<T>(T op) where T : Operation
	{
		Play.Until(() => op.IsCompleted);
		return op;
	}

	[Fact]
	public void ASceneRootLoadsAnAssetFromAServedBundleKeepsItWhileReferencedAndReleasesItByCount()
	{
		using(var server = new Server())
		{
			Play.Fresh(args =>
			{
				Play.Boot(args[0]);
				// Version 1 and the URL are registered under the name sample; every load below
				// resolves sample through this entry.
				AssetBundleDatabase.Set("sample", 1, "http://bundles.example/bundles/sample.unity3d");
				var first = Done(Root.BeginLoad<TextAsset>("sample", "hello"));
				Assert.Equal("Hello from the sample bundle.\n", first.Result.text);
				// The first load has left the bundle in the cache before any release is made.
				Assert.True(AssetBundleDatabase.IsCached("sample"));
				// Loading the same asset again yields the identical object, which now has two
				// references.
				Assert.Same(first.Result, Done(Root.BeginLoad<TextAsset>("sample", "hello")).Result);

				// Two references: one release keeps the asset, the scene's unload drops the other.
				AssetBundleManager.ReleaseLoadedObject("sample", "hello");
				// After one release the asset is still held, so a direct manager load with no
				// scene involved returns that same object.
				Assert.Same(first.Result, Done(AssetBundleManager.Load<TextAsset>("sample", "hello", AssetBundleLoadOptions.Default, CancellationToken.None)).Result);
				Root.UnloadAssets();
				AssetBundleManager.ReleaseLoadedObject("sample", "hello");
				// With the scene's references dropped and the last one released, the next load
				// gives a new object, showing the earlier one was freed.
				Assert.NotSame(first.Result, Done(Root.BeginLoad<TextAsset>("sample", "hello")).Result);

				// A name the bundle does not contain completes with a null Result.
				Assert.Null(Done(Root.BeginLoad<TextAsset>("sample", "absent")).Result);

				// A load with no options keeps its bundle, and a load that releases the compressed data leaves it loaded.
				Root.UnloadAssets();
				Assert.NotNull(Done(Root.BeginLoad<TextAsset>("sample", "info", AssetBundleLoadOptions.None)).Result);
				// Asked again after the None-option load, the missing name is still null and the
				// known one still loads, so the bundle stays usable.
				Assert.Null(Done(Root.BeginLoad<TextAsset>("sample", "absent")).Result);
				Assert.NotNull(Done(Root.BeginLoad<TextAsset>("sample", "hello")).Result);
			}, server.Url);
		}
	}

	[Fact]
	public void CancelledLoadsEndCanceledAndFreeTheBundleAndTheQueueForTheNext()
	{
		using(var server = new Server())
		{
			Play.Fresh(args =>
			{
				Play.Boot(args[0]);
				// This URL has no .unity3d extension, unlike the first test, yet the hello text
				// below still loads from it.
				AssetBundleDatabase.Set("sample", 1, "http://bundles.example/bundles/sample");
				// A scene root's own cancel reaches its loads with options too.
				var loader = new GameObject("Loader").AddComponent<Loader>();
				var withOptions = loader.BeginLoad<TextAsset>("sample", "hello", AssetBundleLoadOptions.Default);
				// One load passes options only, the other options plus its own token that is never
				// triggered; the scene's cancel must still end both.
				var withBoth = loader.BeginLoad<TextAsset>("sample", "info", AssetBundleLoadOptions.Default, new CancellationToken());
				// Loader, defined below, is a LaunchScene subclass whose CancelLoads calls
				// CancelAllAssetsLoading.
				loader.CancelLoads();
				Assert.Equal(OperationStatus.Canceled, Done(withOptions).Status);
				Assert.Equal(OperationStatus.Canceled, Done(withBoth).Status);

				var cancel = new CancellationToken();
				var load = Root.BeginLoad<TextAsset>("sample", "hello", cancel);
				cancel.Cancel();
				// Cancelling the token before the load completes ends it with Canceled status.
				Assert.Equal(OperationStatus.Canceled, Done(load).Status);
				var after = new CancellationToken();
				// A fresh token then loads normally, showing the earlier cancel left the bundle
				// usable.
				Assert.Equal("Hello from the sample bundle.\n", Done(Root.BeginLoad<TextAsset>("sample", "hello", after)).Result.text);
				after.Cancel(); // once the load is done, a cancel has nothing left to release

				// CancelAll drops what the queue holds; the queue takes the next load.
				var queued = Root.BeginLoad<TextAsset>("sample", "info");
				AssetBundleManager.CancelAll();
				Assert.Equal(OperationStatus.Canceled, Done(queued).Status);
				Assert.NotNull(Done(Root.BeginLoad<TextAsset>("sample", "info")).Result);
			}, server.Url);
		}
	}

	[Fact]
	public void AFailedDownloadGoesToTheErrorHandlerAndARetryWithANewStateLoads()
	{
		using(var server = new Server())
		{
			Play.Fresh(args =>
			{
				Play.Boot(args[0]);
				AssetBundleDatabase.Set("sample", 1, "http://bundles.example/bundles/sample");
				AssetBundleDatabase.Set("missing", 1, "http://bundles.example/bundles/missing");
				string failed = null;
				// The handler records bundle name and message and returns null; sample is still
				// cached afterward, so the 404 on missing did not stop the other download.
				AssetBundleDownloadErrorHandler handler = (e, bundle) => { failed = bundle.Name + ": " + e.Message; return null; };
				Done(AssetBundleManager.DownloadAll(new[] { "sample", "missing" }, handler));
				Assert.Equal("missing: 404 Not Found", failed);
				Assert.True(AssetBundleDatabase.IsCached("sample"));
				AssetBundleDatabase.Set("text", 1, "http://bundles.example/text");
				// The text entry points outside the bundles path, and a load from it completes
				// with a null Result.
				Assert.Null(Done(AssetBundleManager.Load<TextAsset>("text", "hello", AssetBundleLoadOptions.Default, CancellationToken.None)).Result);

				int tries = 0;
				// WrapRun first calls the lambda with the other URL; after that fails, the error
				// callback's Retry runs it again with the sample URL, so tries ends at 2 and the
				// second Set registers version 2 pointing at the sample bundle.
				var load = Obtero.ErrorContext<TextAsset>.WrapRun(
					url => { tries++; AssetBundleDatabase.Set("other", tries, (string)url); return AssetBundleManager.Load<TextAsset>("other", "hello", AssetBundleLoadOptions.Default, CancellationToken.None); },
					"http://bundles.example/bundles/other", ctx => ctx.Retry("http://bundles.example/bundles/sample"));
				Assert.Equal("Hello from the sample bundle.\n", Done(load).Result.text);
				Assert.Equal(2, tries);
			}, server.Url);
		}
	}

	[Fact]
	public void LogLinesAreAppendedStartOverPastTheSizeLimitAndAreReadBackForTheSupportMail()
	{
		Play.Fresh(_ =>
		{
			string log = Path.Combine(Play.Boot(), AppLogger.ERROR_TEMP_FILE);
			// FILE_SIZE_LIMIT characters plus a newline is one past the limit, so the next write
			// must start the file over and only the three new lines remain.
			File.WriteAllText(log, new string('x', (int)AppLogger.FILE_SIZE_LIMIT) + "\n");
			AppLogger.Info("first", "Test");
			AppLogger.Warning("second", "Test");
			AppLogger.Exception(new InvalidOperationException("third"), "Test");
			string[] lines = File.ReadAllLines(log);
			// Each line loses its first 19 characters, the length of the yyyy-MM-dd HH:mm:ss
			// pattern, leaving the level, tag and message fields to compare.
			Assert.Equal(new[] { ",info,Test,first", ",warning,Test,second", ",exception,Test,third" },
				Array.ConvertAll(lines, l => l.Substring("yyyy-MM-dd HH:mm:ss".Length)));

			// Reset with a no-op callback; afterward the file named by ReadLast must hold the last
			// exception line and the Free Hearts\t5 row.
			Singleton<ApplicationDataLoader>.Instance.Reset(ok => { });
			string mail = File.ReadAllText(AppLogger.ReadLast);
			Assert.Contains(lines[2], mail);
			Assert.Contains("Free Hearts\t5", mail);
		});
	}

	/// <summary>
	/// Exists only so a test-made GameObject can trigger CancelAllAssetsLoading through
	/// CancelLoads.
	/// </summary>
	class Loader : LaunchScene
	{
		public void CancelLoads()
		{
			CancelAllAssetsLoading();
		}
	}

	/// <summary>
	/// Yields once before calling step, so the action runs only on the second MoveNext.
	/// </summary>
	static IEnumerator Count(Action step)
	{
		yield return null;
		step();
	}

	[Fact]
	public void CompressedTextIsRestoredAPoolHandsBackWhatIsReturnedAndParallelRunsAllRoutines()
	{
		Play.Fresh(_ =>
		{
			const string text = "ヒーロー hero hero hero hero";
			// Non-ASCII characters mixed with repeated ASCII words must survive compression and
			// restoration unchanged.
			Assert.Equal(text, StringUtil.CompressedDataToText(StringUtil.TextToCompressedData(text)));

			// The activator is constructed before the first Obtain from the pool.
			new ReusableList<int>.PoolActivator();
			var list = ObjectPool<ReusableList<int>>.Obtain();
			list.Add(1);
			ObjectPool<ReusableList<int>>.Return(list);
			// Return clears the list; the next Obtain hands back that same list, and a further
			// Obtain gives a different one.
			Assert.Empty(list);
			Assert.Same(list, ObjectPool<ReusableList<int>>.Obtain());
			Assert.NotSame(list, ObjectPool<ReusableList<int>>.Obtain());

			// Null routines are skipped without keeping a worker slot.
			var routines = new IEnumerator[Parallel.ParallelDegree + 1];
			int ran = 0;
			routines[routines.Length - 1] = Count(() => ran++);
			Play.Boot();
			Done(ScriptRunner.Run(Parallel.RunAll(routines)));
			Assert.Equal(1, ran);
		});
	}

	[Fact]
	public void TheDevToolsTheSettingNamesRunTheirChecksAndAnswerTheirButtons()
	{
		string output = Play.Output(() => Play.Fresh(_ =>
			{
				// The variable names two dev tools for Boot to read and is cleared right after
				// Boot, so later runs start without it.
				Environment.SetEnvironmentVariable("GAME_DEV_TOOLS", "ByteStreamTester,AnimatedNumberHUD");
				Play.Boot();
				Environment.SetEnvironmentVariable("GAME_DEV_TOOLS", null);
				Play.Wait(0.1f);
				Play.Command("gui SetNumber");
				// After the SetNumber button, 1.5 seconds of play must move the AnimatedNumber off
				// 0.
				Play.Wait(1.5f);
				Assert.NotEqual(0, UnityEngine.Object.FindObjectOfType<AnimatedNumber>().Number);
			}));
		string[] lines = output.Split('\n');
		// The tools print True for each passing check: 55 True lines and no False line are
		// expected in the captured output.
		Assert.Equal(55, Array.FindAll(lines, l => l.Trim() == "True").Length);
		Assert.DoesNotContain(lines, l => l.Trim() == "False");
	}

	[Fact]
	public void TheRollbackTesterForcesRollbacksThatAFightWithFrameStatesReplays()
	{
		using(var server = new Server())
		{
			Play.Fresh(args =>
			{
				Environment.SetEnvironmentVariable("GAME_DEV_TOOLS", "RollbackTester");
				Play.Boot(args[0]);
				Environment.SetEnvironmentVariable("GAME_DEV_TOOLS", null);
				FightTests.Training();
				RollbackManager.Instance.StartFrameStateBuffer();
				Play.Wait(1f);
				// After FightTests.Training, the frame-state buffer and one second of play,
				// StartRollbackFrame must be above 0.
				Assert.True(RollbackManager.StartRollbackFrame > 0);
			}, server.Url);
		}
	}

	[Fact]
	public void ASceneChangeAskedOrRefusedWhileAnotherLoadsLeavesThatOneToEndAndACancelEndsQuietly()
	{
		string output = Play.Output(() => Play.Fresh(_ =>
		{
			Play.Boot();
			Play.Wait(0.5f);
			var scenes = Singleton<SceneManager>.Instance;
			// Asked while another loads: ignored, and not taken into the history.
			scenes.ChangeScene<TemplateScene>();
			scenes.ChangeScene<HelpWindow1>();
			Play.Until(() => !scenes.isChanging);
			// TemplateScene, the first change asked, is the one that ends up current.
			Assert.Equal(typeof(TemplateScene), scenes.currentMainScene);

			// Refused while another loads: the other still ends.
			scenes.AddOnValidateChangeScene(type => type != typeof(SettingWindow));
			scenes.ChangeScene<HelpWindow2>();
			scenes.ChangeScene<SettingWindow>();
			Play.Until(() => !scenes.isChanging);
			Assert.Equal(typeof(HelpWindow2), scenes.currentMainScene);

			// Cancelled before its scene has loaded.
			scenes.ChangeScene<HelpWindow1>();
			scenes.CancelLoading();
			Play.Wait(0.2f);
			// Cancelled right after it was asked, the HelpWindow1 change leaves HelpWindow2
			// current, and the output must hold no Exception.
			Assert.Equal(typeof(HelpWindow2), scenes.currentMainScene);
		}));
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void ThePoolOutlivesALevelLoadAndRegistersAFolderAgainAfterAClear()
	{
		Play.Fresh(_ =>
		{
			Play.Boot();
			var cache = Singleton<CacheManager>.Instance;
			string[] paths = { "CharaEffects" };
			// The first GameObject name under CharaEffects in Resources is what GetInstanceObject
			// is checked against; an empty folder would throw on [0].
			string name = Resources.LoadAll(paths[0], typeof(GameObject))[0].name;
			cache.Load(paths);
			// Cleared, a folder registers its prefabs again.
			cache.Clear();
			cache.Load(paths);
			Assert.Equal(name, cache.GetInstanceObject(name).name);

			// Reached first through Instance (its own Awake hides the singleton's): it outlives a level load.
			Application.LoadLevel("TemplateScene");
			Play.Wait(0.1f);
			// The same instance still answering after the level load and 0.1 seconds shows the
			// cache was not destroyed with the level.
			Assert.Same(cache, Singleton<CacheManager>.Instance);
		});
	}
}
