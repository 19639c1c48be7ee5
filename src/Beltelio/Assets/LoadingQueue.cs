/*
 * Runs batches of asset loads. Enqueue turns each request into a pooled LoadWorkItem wrapped in a
 * Job. While idle, Enqueue starts a chain of BeginWork, then Parallel.RunAll over the lazily
 * produced Jobs(), then Cleanup. Status moves from Idle to SchedulingJobs to WaitingForCompletion,
 * and back to Idle once every job is counted. A job added mid-batch joins it: the running Jobs()
 * loop sees the longer list, or a second RunAll resumes from _schedulerIndex.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Beltelio.Collections;
using Beltelio;

namespace Beltelio.Assets
{
	internal class LoadingQueue
	{
		/// <summary>
		/// Counts the current batch's jobs that have finished or were reported Canceled; Cleanup
		/// waits until it equals _jobs.Count.
		/// </summary>
		private int _loadedCount;
		/// <summary>
		/// Position in _jobs of the next job to schedule; it is shared by every Jobs() enumeration
		/// in the batch, so no job starts twice.
		/// </summary>
		private int _schedulerIndex;
		private LoadingQueueStatus _status;

		/// <summary>
		/// Indices into _jobs of running jobs: added at a job's first step and removed on Release;
		/// both progress properties read it.
		/// </summary>
		private List<int> _loadingJobIndices = new List<int>();
		private List<Job> _jobs = new List<Job>();
		private float _totalProgress;
		private float _itemProgress;

		public LoadingQueue()
		{
		}

		public bool IsLoading
		{
			get { return _status != LoadingQueueStatus.Idle; }
		}

		/// <summary>
		/// Recomputed only while loading; when idle it keeps the 1 that Cleanup set.
		/// </summary>
		public float TotalProgress
		{
			get
			{
				if (IsLoading)
				{
					UpdateProgress();
				}

				return _totalProgress;
			}
		}

		public float ItemProgress
		{
			get
			{
				if (IsLoading)
				{
					UpdateProgress();
				}

				return _itemProgress;
			}
		}

		/// <summary>
		/// Replaced by BeginWork for each batch. Cancelling it stops Jobs() from starting further
		/// jobs, while each started item still follows the token given to Enqueue.
		/// </summary>
		public CancellationToken CancellationToken { get; private set; }

		/// <summary>
		/// Pairs a work item with its index in _jobs and with the names that QueryProgress matches
		/// on.
		/// </summary>
		struct Job
		{
			readonly string _assetBundleName, _assetName;
			readonly LoadingQueue _queue;
			readonly int _jobIndex;
			
			LoadWorkItem _workItem;
			
			public Job(LoadingQueue queue, int index, LoadWorkItem workItem, string abName, string assetName)
			{
				_queue = queue;
				_jobIndex = index;
				_workItem = workItem;
				_assetBundleName = abName;
				_assetName = assetName;
			}
			
			public LoadWorkItem WorkItem
			{
				get
				{
					return _workItem;
				}
			}

			public string AssetBundleName
			{
				get
				{
					return _assetBundleName;
				}
			}

			public string AssetName
			{
				get
				{
					return _assetName;
				}
			}

			/// <summary>
			/// Returning the item to the pool clears its callback and token; the job is then
			/// removed from the running set.
			/// </summary>
			public static void Release(Job job)
			{
				ObjectPool<LoadWorkItem>.Return(job._workItem);
				job._workItem = null;

				// remove
				job._queue._loadingJobIndices.Remove(job._jobIndex);
			}

			/// <summary>
			/// Marks the job running when Load first steps; if Load ends without throwing, the job
			/// is then released and counted.
			/// </summary>
			public static IEnumerator Run(Job job)
			{
				return job._workItem.Load()
					.After(() => job._queue._loadingJobIndices.Add(job._jobIndex))
					.ContinueWith(() =>
					{
						Release(job);
						job._queue._loadedCount++;
					});
			}
		}

		/// <summary>
		/// A bundle with no metadata is reported as MissingAssetBundle at once, and its item goes
		/// back to the pool without a job being added.
		/// </summary>
		public void Enqueue(string assetBundleName, string assetName, Type assetType, AssetBundleLoadOptions options, CancellationToken cancellationToken, AssetLoadCallback callback)
		{
			var metadata = AssetBundleDatabase.Get(assetBundleName);
			var item = ObjectPool<LoadWorkItem>.Obtain();
			item.Initialize(metadata.DownloadUrl, metadata.Version, assetName, assetType, options, cancellationToken, callback);
			if (metadata == AssetBundleMetadata.None)
			{
				item.Status = JobStatus.MissingAssetBundle;
				callback(item, null, null);
				ObjectPool<LoadWorkItem>.Return(item);
				return;
			}

			// The index stays valid because _jobs is cleared only by Cleanup, when the batch ends.
			_jobs.Add(new Job(this, _jobs.Count, item, assetBundleName, assetName));

			// In SchedulingJobs no new coroutine is needed, because the running Jobs() loop
			// re-reads _jobs.Count.
			if (_status == LoadingQueueStatus.Idle)
			{
				ScriptRunner.StartCoroutine(BeginWork()
					.ContinueWith(Parallel.RunAll(Jobs())
						.ContinueWith(Cleanup())));
			}
			else if (_status == LoadingQueueStatus.WaitingForCompletion)
			{
				ScriptRunner.StartCoroutine(Parallel.RunAll(Jobs()));
			}
		}

		/// <summary>
		/// Resets the counters and the queue token, then yields once before RunAll starts pulling
		/// jobs.
		/// </summary>
		IEnumerator BeginWork()
		{
			_loadedCount = 0;
			_schedulerIndex = 0;
			_itemProgress = 0;
			_totalProgress = 0;
			CancellationToken = new CancellationToken();
			_status = LoadingQueueStatus.SchedulingJobs;

			yield return null;
		}

		/// <summary>
		/// Consumed lazily by RunAll, one job per free worker; _schedulerIndex advances only when
		/// RunAll asks for the next job.
		/// </summary>
		IEnumerable<IEnumerator> Jobs()
		{
			while (_schedulerIndex < _jobs.Count)
			{
				if (CancellationToken.IsCancellationRequested)
				{
					// The jobs not started are reported Canceled, released and counted; scheduling stops.
					for (int i = _schedulerIndex, c = _jobs.Count; i < c; i++)
					{
						var item = _jobs[i].WorkItem;
						item.Status = JobStatus.Canceled;
						item.Callback(item, null, null);
						Job.Release(_jobs[i]);
						_loadedCount++;
					}
					_schedulerIndex = _jobs.Count;
					break;
				}

				var job = _jobs[_schedulerIndex];
				// A cancelled job runs as well: its Load reports it Canceled at once, then it is released and counted.
				yield return Job.Run(job);
				_schedulerIndex++;
			}

			// From here on, a later Enqueue starts a fresh RunAll for its job.
			_status = LoadingQueueStatus.WaitingForCompletion;
		}

		/// <summary>
		/// Ends the batch once every job is counted, including jobs added by a second RunAll.
		/// </summary>
		IEnumerator Cleanup()
		{
			while (_loadedCount < _jobs.Count)
			{
				yield return null;
			}

			_jobs.Clear();
			_totalProgress = 1.0f;
			_itemProgress = 1.0f;
			_status = LoadingQueueStatus.Idle;
		}

		/// <summary>
		/// Averages the running items' progress and adds it, weighted by their share, to the
		/// finished share. Example: with 4 jobs, 1 finished and 2 running at 0.5 and 0.3, item
		/// progress is 0.4 and total is 0.25 + 0.4 × 0.5 = 0.45.
		/// </summary>
		void UpdateProgress()
		{
			_itemProgress = 0;
			if (_loadingJobIndices.Count > 0)
			{
				var itemProgress = 0.0f;
				for (int i = 0, loadingCount = _loadingJobIndices.Count; i < loadingCount; i++)
				{
					var jobIndex = _loadingJobIndices[i];
					var item = _jobs[jobIndex].WorkItem;
					itemProgress += item.Progress;
				}
				_itemProgress = itemProgress / _loadingJobIndices.Count;
			}
			_totalProgress = (float)_loadedCount / _jobs.Count + _itemProgress * ((float)_loadingJobIndices.Count / _jobs.Count);
		}

		/// <summary>
		/// Searches only running jobs, and the first match wins. A queued, finished or unknown job
		/// gives 0.
		/// </summary>
		public float QueryProgress(string assetBundleName, string assetName)
		{
			for (int i = 0, c = _loadingJobIndices.Count; i < c; i++)
			{
				var jobIndex = _loadingJobIndices[i];
				var job = _jobs[jobIndex];
				if (assetBundleName == job.AssetBundleName && assetName == job.AssetName)
				{
					return job.WorkItem.Progress;
				}
			}

			return 0;
		}

		public void Enqueue<TAsset>(string assetBundleName, string assetName, AssetBundleLoadOptions options, CancellationToken cancellationToken, AssetLoadCallback callback)
			where TAsset : UnityEngine.Object
		{
			this.Enqueue(assetBundleName, assetName, typeof(TAsset), options, cancellationToken, callback);
		}
		
		enum LoadingQueueStatus
		{
			Idle,
			SchedulingJobs,
			WaitingForCompletion
		}
	}
}
