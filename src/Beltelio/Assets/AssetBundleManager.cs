/*
 * Loads asset bundles and assets through a shared loading queue and keeps global reference counts
 * for them so repeat loads reuse what is already in memory. A load takes per-bundle and per-asset
 * locks, asks a cache-policy decision table whether the tracked objects can serve it, and
 * otherwise enqueues a job and polls its progress each frame. Releases lower the shared counts;
 * when an asset count reaches release, a dirty flag is set and a later cleanup unloads unused
 * assets. Work that touches the counts from other threads is posted to a list that a coroutine
 * drains once per second on the main thread. AssetContext records the counts taken through it so
 * all of them can be released together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Beltelio.Collections;
using Beltelio.Util;
using Thread = System.Threading.Thread;
using UnityObject = UnityEngine.Object;
using UnityCaching = UnityEngine.Caching;
using UnityAssetBundle = UnityEngine.AssetBundle;
using UnityAssetBundleRequest = UnityEngine.AssetBundleRequest;

namespace Beltelio.Assets {

    public static class AssetBundleManager {

        /// <summary>
        /// Captured in the static constructor, so the class must first be used on Unity's main
        /// thread for ThreadSafeInvoke to tell threads apart.
        /// </summary>
        static Thread _MainThread;

        /// <summary>
        /// Set when an asset reference is released and cleared after UnloadUnusedAssets finishes;
        /// StartCleanup does nothing while it is false.
        /// </summary>
        static bool _Dirty;

        /// <summary>
        /// Actions posted from non-main threads, guarded by the list's SyncRoot and run by
        /// DispatchOperations.
        /// </summary>
        static List<Action> _PendingPostActions;

        /// <summary>
        /// Global reference table shared with every AssetContext and published through
        /// ServiceLocator.
        /// </summary>
        static AssetReferences _Refs;

        static LoadingQueue _LoadingQueue;

        /// <summary>
        /// Runs on the first touch of the class, which fixes _MainThread and starts the dispatch
        /// coroutine that lives for the rest of the program.
        /// </summary>
        static AssetBundleManager() {
            _PendingPostActions = new List<Action>();

            _Refs = new AssetReferences();
            _LoadingQueue = new LoadingQueue();
            UseAsync = true;

            _MainThread = Thread.CurrentThread;

            ServiceLocator.AddService(_Refs);
            ScriptRunner.StartCoroutine(DispatchOperations());
        }

        /// <summary>
        /// Set to true at startup; not read anywhere in this class.
        /// </summary>
        public static bool UseAsync { get; set; }

        public static float TotalProgress {
            get { return _LoadingQueue.TotalProgress; }
        }

        public static float ItemProgress {
            get { return _LoadingQueue.ItemProgress; }
        }

        public static bool IsLoading {
            get { return _LoadingQueue.IsLoading; }
        }

        /// <summary>
        /// Cancels only the token held by the loading queue; loads started with their own tokens
        /// keep running.
        /// </summary>
        public static void CancelAll() {
            if (_LoadingQueue.CancellationToken != null) {
                _LoadingQueue.CancellationToken.Cancel();
            }
        }

        public static Operation DownloadAll(IEnumerable<string> assetBundleNames) {
            return DownloadAll(assetBundleNames, true, DefaultDownloadErrorHandler, CancellationToken.None);
        }

        public static Operation DownloadAll(IEnumerable<string> assetBundleNames, CancellationToken cancellationToken) {
            return DownloadAll(assetBundleNames, true, DefaultDownloadErrorHandler, cancellationToken);
        }

        public static Operation DownloadAll(IEnumerable<string> assetBundleNames, AssetBundleDownloadErrorHandler errorHandler) {
            return DownloadAll(assetBundleNames, true, errorHandler, CancellationToken.None);
        }

        public static Operation DownloadAll(IEnumerable<string> assetBundleNames, AssetBundleDownloadErrorHandler errorHandler,
                                            CancellationToken cancellationToken) {
            return DownloadAll(assetBundleNames, true, errorHandler, cancellationToken);
        }

        /// <summary>
        /// onlyNonCached true skips bundles already cached on disk; false forces every listed
        /// bundle to download again.
        /// </summary>
        public static Operation DownloadAll(IEnumerable<string> assetBundleNames, bool onlyNonCached,
                                            AssetBundleDownloadErrorHandler errorHandler, CancellationToken cancellationToken) {
            return ScriptRunner.Run(DownloadAllImpl(assetBundleNames, onlyNonCached, errorHandler, cancellationToken), cancellationToken);
        }

        /// <summary>
        /// Starts a preparing-only load per bundle, then loops until every load has completed and
        /// every failure has gone through errorHandler, yielding the mean progress each pass.
        /// </summary>
        static IEnumerator DownloadAllImpl(
            IEnumerable<string> assetBundleNames,
            bool onlyNonCached,
            AssetBundleDownloadErrorHandler errorHandler,
            CancellationToken cancellationToken) {

            if (errorHandler == null) {
                throw new ArgumentNullException("errorHandler");
            }

            // Checked before any load starts, so a token that is already cancelled starts no load.
            cancellationToken.ThrowIfCancellationRequested();

            // Incremented by each load's completion callback; the wait loop ends when it equals
            // the number of loads started.
            var nDone = 0;

            var loadingOps = new List<Operation>();
            var errorList = new List<Operation>();
            // Maps each load to its bundle name; successes remove themselves, so only failed loads
            // stay until their handler runs.
            var opNameMapping = new Dictionary<Operation, string>();

            // PreparingData is always set; ForceDownload is added only when cached bundles are not
            // being skipped.
            var options = AssetBundleLoadOptions.PreparingData;
            if (!onlyNonCached) { options |= AssetBundleLoadOptions.ForceDownload; }

            foreach (var abName in assetBundleNames) {
                if (onlyNonCached && AssetBundleDatabase.IsCached(abName)) {
                    continue;
                }

                // The callback routes a failed load to errorList and drops a successful one from
                // the name map; both count toward nDone.
                var load = Load<UnityObject>(abName, null, options, cancellationToken).OnCompleted(op => {
                    if (op.Exception != null) {
                        errorList.Add(op);
                    } else {
                        opNameMapping.Remove(op);
                    }

                    ++nDone;
                });

                loadingOps.Add(load);
                opNameMapping.Add(load, abName);
            }

            // Also keeps going while errors remain, so failures reported by the final completions
            // are still handled. With no bundles to load both tests fail at once, so the division
            // below never runs with a count of zero.
            while (nDone < loadingOps.Count || errorList.Count > 0) {
                if (errorList.Count > 0) {
                    // The array is snapshotted and the list cleared first, so failures reported
                    // while a handler coroutine runs are kept for the next pass.
                    var errors = errorList.ToArray();
                    errorList.Clear();

                    foreach (var error in errors) {
                        IEnumerator handler = null;
                        try {
                            var name = opNameMapping[error];
                            opNameMapping.Remove(error);
                            var assetBundle = AssetBundleDatabase.Get(name);
                            // Exceptions from the name lookup or from the handler call are logged
                            // and that error is skipped; the rest of the batch still runs.
                            handler = errorHandler(error.Exception, assetBundle);
                        } catch (Exception ex) {
                            UnityEngine.Debug.LogException(ex);
                        }

                        if (handler != null) {
                            // Each handler coroutine finishes before the next error is handled.
                            yield return ScriptRunner.Run(handler).AsCoroutine();
                        }
                    }
                }

                float progSum = 0.0f;
                int count = loadingOps.Count;
                for (int i = 0; i < count; ++i) {
                    progSum += loadingOps[i].Progress;
                }
                // Plain mean of each load's Progress; for example loads at 1.0, 0.5 and 0 report
                // 0.5.
                var progress = progSum / loadingOps.Count;
                yield return new Progress(progress);
            }

            loadingOps.Clear();
            loadingOps = null;
            opNameMapping = null;
        }

        /// <summary>
        /// Logs a warning for WebException and an error for any other exception, each with the
        /// bundle's name, version and message, and yields nothing.
        /// </summary>
        static IEnumerator DefaultDownloadErrorHandler(Exception exception, AssetBundleMetadata assetBundle) {
            if (exception is System.Net.WebException) {
                UnityEngine.Debug.LogWarning(
                    string.Format("ネットワークエラー：{0}, バージョン {1} \n原因：{2}",
                        assetBundle.Name,
                        assetBundle.Version,
                        exception.Message
                    )
                );
            } else {
                UnityEngine.Debug.LogError(
                    string.Format("ダウンロード失敗：{0}, バージョン {1} \n未知のエラー：{2}",
                        assetBundle.Name,
                        assetBundle.Version,
                        exception.Message
                    )
                );
            }

            yield break;
        }

        public static Operation<TAsset> Load<TAsset>(string assetBundleName,
                                                     string assetName,
                                                     AssetBundleLoadOptions options,
                                                     CancellationToken cancellationToken)
            where TAsset : UnityObject {

            // Runs LoadImpl as a coroutine-backed operation typed to TAsset.
            return ScriptRunner.Run<TAsset>(LoadImpl<TAsset>(assetBundleName, assetName, options, cancellationToken));
        }

        /// <summary>
        /// Serialises work on the same bundle and the same asset through named locks, serves the
        /// request from tracked objects when the cache policy allows, and otherwise waits on a
        /// loading-queue job. The coroutine ends by yielding the asset, or throws after the locks
        /// have been released.
        /// </summary>
        static IEnumerator LoadImpl<TAsset>(string assetBundleName,
                                            string assetName,
                                            AssetBundleLoadOptions options,
                                            CancellationToken cancellationToken)
            where TAsset : UnityObject {

            // Key shared with the reference table and the per-asset lock.
            var assetId = GetAssetIdentifier(assetBundleName, assetName);

            // The bundle lock is taken before the asset lock, so two loads of one bundle cannot
            // overlap.
            var abLock = Parallel.AquireLock(assetBundleName);
            // When the lock is busy, waiting and then registering the release on cancellation are
            // chained, so the release callback exists only once the lock is held.
            if (!abLock.IsAquired) {
                yield return ScriptRunner.StartCoroutine(
                    abLock.Aquire().ContinueWith(
                        () => cancellationToken.Register(() => {
                            if (abLock != null) { abLock.Release(); }
                            abLock = null;
                        })
                    )
                );
            } else {
                // A cancellation releases the lock and nulls the variable, which stops the end of
                // the method from releasing it a second time.
                cancellationToken.Register(() => {
                    if (abLock != null) { abLock.Release(); }
                    abLock = null;
                });
            }

            var asLock = Parallel.AquireLock(assetId);
            if (!asLock.IsAquired) {
                yield return ScriptRunner.StartCoroutine(
                    asLock.Aquire().ContinueWith(
                        () => cancellationToken.Register(() => {
                            if (asLock != null) { asLock.Release(); }
                            asLock = null;
                        })
                    )
                );
            } else {
                cancellationToken.Register(() => {
                    if (asLock != null) { asLock.Release(); }
                    asLock = null;
                });
            }

            // Checked after both locks are held, so a cancelled wait throws before any loading
            // starts.
            cancellationToken.ThrowIfCancellationRequested();

            Exception exception = null;
            TAsset targetAsset;
            // On a cache hit targetAsset comes from the reference table; on a miss it is null
            // until the queue callback sets it.
            if (!TryLoadByGlobalCachePolicy(assetBundleName, assetName, options, out targetAsset)) {
                var done = false;
                // done is set in the callback whatever the outcome, which ends the polling loop
                // below.
                _LoadingQueue.Enqueue<TAsset>(assetBundleName, assetName, options, cancellationToken,
                    (task, assetBundle, asset) => {
                        done = true;

                        if (task.Success) {
                            targetAsset = (TAsset)asset;

                            // A bundle tracked for the first time starts a new entry; one already
                            // tracked gains another reference.
                            if (assetBundle != null) {
                                if (_Refs.ContainsAssetBundle(assetBundleName)) {
                                    _Refs.AddAssetBundleRef(assetBundleName);
                                } else {
                                    _Refs.TrackAssetBundle(assetBundleName, assetBundle);
                                }
                            }

                            // Assets use the same rule under the combined assetId key.
                            if (asset != null) {
                                if (_Refs.ContainsAsset(assetId)) {
                                    _Refs.AddAssetRef(assetId);
                                } else {
                                    _Refs.TrackAsset(assetId, asset);
                                }
                            }
                        } else if (task.Status == JobStatus.MissingAssetBundle) {
                            // Missing bundles and missing assets only log warnings; no exception
                            // is set, so the load completes with a null result.
                            UnityEngine.Debug.LogWarning(string.Format("指定したアセットバンドルのダウンロードが失敗しました：{0}\n" +
                                                        "データベースに存在していないかもしれません。", assetBundleName));
                        } else if (task.Status == JobStatus.MissingAsset) {
                            UnityEngine.Debug.LogWarning(string.Format("アセットバンドル{0}の中に{1}というアセットが存在していません。",
                                                            assetBundleName, assetName));
                        } else {
                            // Cancellation becomes OperationCanceledException; any other failure
                            // is reported as a WebException carrying the job's error message.
                            if (task.IsCanceled) {
                                exception = new OperationCanceledException();
                            } else if (!task.IsCanceled) {
                                exception = new System.Net.WebException(task.ErrorMessage);
                            }
                        }
                    }
                );

                // One zero-progress object is reused while the job reports 0, instead of a new one
                // each frame.
                Progress zeroProgress = null;
                for (;;) {
                    if (done) { break; }

                    // Polls the queue once per resumption until the callback sets done.
                    float prog = _LoadingQueue.QueryProgress(assetBundleName, assetName);
                    if (prog == 0f) {
                        if (zeroProgress == null) {
                            zeroProgress = new Progress(0f);
                        }
                        yield return zeroProgress;
                    } else {
                        yield return new Progress(prog);
                    }
                }

                zeroProgress = null;
            }

            // A cancellation has released the locks already and cleared them.
            if (asLock != null) { asLock.Release(); }
            // The asset lock is released before the bundle lock, the reverse of the order they
            // were taken.
            if (abLock != null) { abLock.Release(); }

            asLock = null;
            abLock = null;

            // Thrown only after both locks are free, so a failed load does not block later loads
            // of the same bundle or asset.
            if (exception != null) { throw exception; }

            yield return targetAsset;
        }

        /// <summary>
        /// Evaluates a decision table over the tracked objects, the disk cache and the option
        /// flags. Returns true when existing objects serve the request: the tracked asset, the
        /// tracked bundle, or both, each gaining a reference. A true result can still give a null
        /// asset when AssetBundleOnly excludes the asset branch but the bundle is tracked.
        /// </summary>
        static bool TryLoadByGlobalCachePolicy<TAsset>(string assetBundleName, string assetName,
                                                       AssetBundleLoadOptions options, out TAsset asset)
            where TAsset : UnityObject {

            TAsset target = null;

            // Supplies the download URL and version for the disk-cache condition.
            var assetBundleInfo = AssetBundleDatabase.Get(assetBundleName);
            var assetId = GetAssetIdentifier(assetBundleName, assetName);

            var table = new DecisionTable();
            bool
                needLoadAsset = false,
                needDownloadAssetBundle = false,
                cacheHit = false;

            // Takes a reference only when the asset is found, so a miss leaves cacheHit as it was.
            var loadAsset = new Action(() => {
                if (_Refs.TryGetAsset(assetId, out target)) {
                    _Refs.AddAssetRef(assetId);
                    cacheHit = true;
                }
            });

            // Adds a bundle reference without looking up the bundle.
            var loadAssetBundle = new Action(() => {
                _Refs.AddAssetBundleRef(assetBundleName);
                cacheHit = true;
            });

            // 決定用のCondition変数を一通り定義

            var hasAssetTrue = table.AddCondition(() => _Refs.ContainsAsset(assetId));
            // Each condition is a lambda, so its value comes from whenever the table evaluates it,
            // not from registration time.
            var hasAssetBundleTrue = table.AddCondition(() => _Refs.ContainsAssetBundle(assetBundleName));
            var isCachedTrue = table.AddCondition(() => UnityCaching.IsVersionCached(assetBundleInfo.DownloadUrl, assetBundleInfo.Version));
            var cacheFlagTrue = table.AddCondition(() => options.HasFlag(AssetBundleLoadOptions.Cache));
            var downloadFlagTrue = table.AddCondition(() => options.HasFlag(AssetBundleLoadOptions.ForceDownload));
            var releaseCompressedDataIsTrue = table.AddCondition(() => options.HasFlag(AssetBundleLoadOptions.ReleaseCompressedData));
            var assetBundleOnlyIsTrue = table.AddCondition(() => options.HasFlag(AssetBundleLoadOptions.AssetBundleOnly));

            // Reads flags that the first two decisions set, so it reflects them only when those
            // decisions run before it is evaluated. The first decision marks a bundle download for
            // ForceDownload, for Cache without a disk copy, and for the listed combinations of a
            // tracked bundle, ReleaseCompressedData and a tracked asset.
            var needDownloadIsFalse = table.AddCondition(() => !(needLoadAsset || needDownloadAssetBundle));

            // 最終的に必要となる処理、およびその条件を定義

            table.MakeDecision(() => { needDownloadAssetBundle = true; })
                 .When(downloadFlagTrue.IsTrue)
                 .When(cacheFlagTrue.IsTrue, isCachedTrue.IsFalse)
                 .When(hasAssetBundleTrue.IsTrue, releaseCompressedDataIsTrue.IsTrue)
                 .When(hasAssetBundleTrue.IsFalse, releaseCompressedDataIsTrue.IsFalse)
                 .When(hasAssetBundleTrue.IsFalse, releaseCompressedDataIsTrue.IsTrue, hasAssetTrue.IsFalse);

            // An asset load is needed for ForceDownload or an untracked asset, unless only the
            // bundle was asked for.
            table.MakeDecision(() => { needLoadAsset = true; })
                 .When(downloadFlagTrue.IsTrue)
                 .When(hasAssetTrue.IsFalse)
                 .Except(assetBundleOnlyIsTrue.IsTrue);

            // Reuses the tracked asset only when nothing has to be loaded.
            table.MakeDecision(loadAsset)
                 .When(needDownloadIsFalse.IsTrue)
                 .Except(assetBundleOnlyIsTrue.IsTrue);

            table.MakeDecision(loadAssetBundle)
                 .When(needDownloadIsFalse.IsTrue, hasAssetBundleTrue.IsTrue);

            table.Execute();

            // A miss always hands back null, whatever the lambdas stored in target.
            asset = cacheHit ? target : null;

            return cacheHit;
        }

        /// <summary>
        /// Returns null when assetId is not tracked.
        /// </summary>
        static TAsset GetAsset<TAsset>(string assetId) where TAsset : UnityObject {
            TAsset result = null;
            _Refs.TryGetAsset(assetId, out result);
            return result;
        }

        public static void ReleaseCompressedData(string assetBundleName) {
            ReleaseCompressedData(assetBundleName, 1);
        }

        /// <summary>
        /// Releases at most count references and stops early once the bundle is no longer tracked;
        /// --count &gt;= 0 makes count = 2 run at most twice. When a release returns the bundle,
        /// Unload(true) also unloads the objects loaded from it.
        /// </summary>
        static void ReleaseCompressedData(string assetBundleName, int count) {
            ThreadSafeInvoke(() => {
                while (_Refs.ContainsAssetBundle(assetBundleName) && --count >= 0) {
                    UnityAssetBundle assetBundle;
                    if (_Refs.Release(assetBundleName, out assetBundle)) {
                        assetBundle.Unload(true);
                    }
                }
            });
        }

        /// <summary>
        /// Drops one reference to the bundle, then one to the asset.
        /// </summary>
        public static void ReleaseLoadedObject(string assetBundleName, string assetName) {
            ReleaseCompressedData(assetBundleName);

            var assetId = GetAssetIdentifier(assetBundleName, assetName);

            ReleaseLoadedObject(assetId, 1);
        }

        /// <summary>
        /// Loops up to count times like ReleaseCompressedData and stops once the asset is no longer
        /// tracked.
        /// </summary>
        static void ReleaseLoadedObject(string assetId, int count) {
            ThreadSafeInvoke(() => {
                // AssetBundleからのロードをしたことのないアセットで無かったら
                while (_Refs.ContainsAsset(assetId) && --count >= 0) {
                    // A true result from Release marks the manager dirty so the next cleanup
                    // request unloads unused assets.
                    if (_Refs.Release<UnityObject>(assetId)) {
                        _Dirty = true;
                    }
                }
            });
        }

        static void RequestCleanup() {
            ThreadSafeInvoke(StartCleanup);
        }

        /// <summary>
        /// Runs on the main thread only, because RequestCleanup goes through ThreadSafeInvoke.
        /// </summary>
        static void StartCleanup() {
            if (_Dirty) {
                ScriptRunner.StartCoroutine(DelayedCleanup());
            }
        }

        /// <summary>
        /// Waits until the frame ends, then waits for UnloadUnusedAssets before clearing the dirty
        /// flag, so a request made during the unload does not start a second pass.
        /// </summary>
        static IEnumerator DelayedCleanup() {
            // 1f 待たなくても良いかも。
            // DestoryでGameObjectをDestroyして、1フレーム待ってからUnloadされるっぽい。
            yield return new UnityEngine.WaitForEndOfFrame();

            yield return UnityEngine.Resources.UnloadUnusedAssets();

            _Dirty = false;
        }

        /// <summary>
        /// Builds the key "bundle/:asset", for example "ui/:icon"; a null assetName gives "ui/:".
        /// </summary>
        static string GetAssetIdentifier(string assetBundleName, string assetName) {
            return string.Format("{0}/:{1}", assetBundleName, assetName);
        }

        /// <summary>
        /// Calls on the main thread run at once; calls from other threads wait for the next
        /// dispatch pass, up to about a second later.
        /// </summary>
        static void ThreadSafeInvoke(Action action) {
            if (Thread.CurrentThread != _MainThread) {
                Post(action);
            } else {
                action();
            }
        }

        static void Post(Action postAction) {
            lock (((System.Collections.ICollection)_PendingPostActions).SyncRoot) {
                _PendingPostActions.Add(postAction);
            }
        }

        /// <summary>
        /// Snapshots and clears the list under the lock, then runs the actions outside it. Each
        /// exception is logged so later actions still run, and the loop sleeps one second between
        /// passes.
        /// </summary>
        static IEnumerator DispatchOperations() {
            while (true) {
                if (_PendingPostActions.Count > 0) {
                    Action[] copy = null;
                    lock (((System.Collections.ICollection)_PendingPostActions).SyncRoot) {
                        copy = _PendingPostActions.ToArray();
                        _PendingPostActions.Clear();
                    }

                    int count = copy.Length;
                    for (int i = 0; i < count; ++i) {
                        Action action = copy[i];
                        try {
                            action.Invoke();
                        } catch (Exception ex) {
                            UnityEngine.Debug.LogException(ex);
                        }
                    }
                }

                yield return new UnityEngine.WaitForSeconds(1.0f);
            }
        }

        public static IContext GetContext() {
            return GetContext(AssetBundleLoadOptions.Default);
        }

        public static IContext GetContext(AssetBundleLoadOptions options) {
            return new AssetContext(options);
        }

        /// <summary>
        /// Counts the references taken through this context so UnloadAssets can release exactly
        /// those from the global table.
        /// </summary>
        class AssetContext : IDisposable, IContext {

            readonly AssetBundleLoadOptions _options;

            /// <summary>
            /// Set by UnloadAssets; after that the context refuses new loads and further unloads do
            /// nothing.
            /// </summary>
            volatile bool _disposed;

            /// <summary>
            /// Bundle name to the number of references this context took; created on first use.
            /// </summary>
            Dictionary<string, int> _localAssetBundles;

            /// <summary>
            /// Asset id to the number of references this context took; created on first use.
            /// </summary>
            Dictionary<string, int> _localAssets;

            public AssetContext() : this(AssetBundleLoadOptions.Default) {
            }

            public AssetContext(AssetBundleLoadOptions options) {
                _options = options;
            }

            public Operation<TAsset> BeginLoad<TAsset>(string assetBundleName, string assetName) where TAsset : UnityObject {
                return BeginLoad<TAsset>(assetBundleName, assetName, CancellationToken.None);
            }

            public Operation<TAsset> BeginLoad<TAsset>(string assetBundleName, string assetName, AssetBundleLoadOptions options) where TAsset : UnityObject {
                return BeginLoad<TAsset>(assetBundleName, assetName, options, CancellationToken.None);
            }

            public Operation<TAsset> BeginLoad<TAsset>(string assetBundleName, string assetName, CancellationToken cancellationToken) where TAsset : UnityObject {
                return BeginLoad<TAsset>(assetBundleName, assetName, _options, cancellationToken);
            }

            /// <summary>
            /// Counts are updated only when a load succeeds, in its completion callback.
            /// </summary>
            public Operation<TAsset> BeginLoad<TAsset>(string assetBundleName, string assetName, AssetBundleLoadOptions options, CancellationToken cancellationToken) where TAsset : UnityObject {
                ThrowIfDisposed();

                var op = Load<TAsset>(assetBundleName, assetName, options, cancellationToken).OnCompleted(load => {
                    if (load.Success) {
                        UpdateLocalReferenceCounts<TAsset>(assetBundleName, assetName, options);
                    }
                });

                return op;
            }

            /// <summary>
            /// Zeroes entries whose global entry is gone, so references released elsewhere are not
            /// released again. Keys are copied first because assigning while enumerating a
            /// Dictionary throws.
            /// </summary>
            void SyncLocalReferenceCounts() {
                if (_localAssetBundles != null) {
                    foreach (var key in new List<string>(_localAssetBundles.Keys)) {
                        if (!_Refs.ContainsAssetBundle(key)) {
                            _localAssetBundles[key] = 0;
                        }
                    }
                }
                if (_localAssets != null) {
                    foreach (var key in new List<string>(_localAssets.Keys)) {
                        if (!_Refs.ContainsAsset(key)) {
                            _localAssets[key] = 0;
                        }
                    }
                }
            }

            /// <summary>
            /// A bundle reference is counted only when ReleaseCompressedData is off and the bundle
            /// is tracked; an asset reference only when AssetBundleOnly is off and the asset is
            /// tracked.
            /// </summary>
            void UpdateLocalReferenceCounts<TAsset>(string assetBundleName, string assetName, AssetBundleLoadOptions options) where TAsset : UnityObject {
                SyncLocalReferenceCounts();

                if (!options.HasFlag(AssetBundleLoadOptions.ReleaseCompressedData) && _Refs.ContainsAssetBundle(assetBundleName)) {
                    if (_localAssetBundles == null) {
                        _localAssetBundles = new Dictionary<string, int>();
                    }
                    if (!_localAssetBundles.ContainsKey(assetBundleName)) {
                        _localAssetBundles.Add(assetBundleName, 0);
                    }
                    _localAssetBundles[assetBundleName]++;
                }

                var assetId = GetAssetIdentifier(assetBundleName, assetName);
                if (!options.HasFlag(AssetBundleLoadOptions.AssetBundleOnly) && _Refs.ContainsAsset(assetId)) {
                    if (_localAssets == null) {
                        _localAssets = new Dictionary<string, int>();
                    }
                    if (!_localAssets.ContainsKey(assetId)) {
                        _localAssets.Add(assetId, 0);
                    }
                    _localAssets[assetId]++;
                }
            }

            /// <summary>
            /// Releases each non-zero count through the manager, drops both maps, then requests a
            /// cleanup.
            /// </summary>
            public void UnloadAssets() {
                if (_disposed) { return; }

                if (_localAssetBundles != null) {
                    foreach (var kvp in _localAssetBundles) {
                        var refs = kvp.Value;
                        if (refs == 0) { continue; }
                        // Passes the whole count in one call, for example 3 releases a bundle
                        // loaded three times through this context.
                        AssetBundleManager.ReleaseCompressedData(kvp.Key, refs);
                    }
                    _localAssetBundles = null;
                }

                if (_localAssets != null) {
                    foreach (var kvp in _localAssets) {
                        var refs = kvp.Value;
                        if (refs == 0) { continue; }
                        ReleaseLoadedObject(kvp.Key, refs);
                    }
                    _localAssets = null;
                }

                RequestCleanup();

                // Set last, so a repeat call returns at the top without releasing anything twice.
                _disposed = true;
            }

            public void Dispose() {
                Dispose(true);
            }

            /// <summary>
            /// Both paths unload; the disposing path also suppresses the finalizer so the work is
            /// not repeated.
            /// </summary>
            void Dispose(bool disposing) {
                UnloadAssets();

                if (disposing) {
                    GC.SuppressFinalize(this);
                }
            }

            /// <summary>
            /// Runs on the finalizer thread, so the releases are posted and happen on a later
            /// dispatch pass.
            /// </summary>
            ~AssetContext() {
                Dispose(false);
            }

            void ThrowIfDisposed() {
                if (_disposed) {
                    throw new ObjectDisposedException("AssetContext");
                }
            }
        }
    }
}
