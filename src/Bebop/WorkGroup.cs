/*
 * Runs a set of workers together and combines their state. Continue advances each continuable
 * worker once, fills the back buffer of a FrameSwap with the workers that survive, then swaps
 * buffers. While a continue is running, Add, Remove and Clear only queue their list edits; the
 * queue is drained after the swap and the list is then re-sorted by descending priority. Outside a
 * continue, the same edits apply at once and the list is re-sorted immediately. Aggregate
 * properties such as IsDone and StepCount are computed over the current workers on every read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Runtime.CompilerServices;
using Selvedex.Bebop.Execution;
using Selvedex.Core;

namespace Selvedex.Bebop
{
	public class WorkGroup : IWorkGroupInternalInfo, IWorkerPublicInfo, ITimekeeper
	{
		private readonly FrameSwap<List<Worker>> WorkerFrame;
		/// <summary>
		/// Always refers to the same list as WorkerFrame.Now; it is assigned in the constructor and
		/// by the swap in Continue.
		/// </summary>
		private List<Worker> WorkersNow;

		/// <summary>
		/// Holds list edits requested while isContinuing is true; they run in order after the frame
		/// swap.
		/// </summary>
		private readonly Queue<Action> QueuedWorkerChanges;

		private int _totalContinues;
		private double _totalElapsed;

		private const int Initial_List_Capacity = 25;
		private const int Initial_Queue_Capacity = 10;

		public readonly	dynamic Public = new ExpandoObject();

		public IWorkerOutputDevice Output = DummyOutputDevice.Singleton;

		public WorkGroup()
		{
			this.WorkerFrame =  new FrameSwap<List<Worker>>(
				new List<Worker>(Initial_List_Capacity),
				new List<Worker>(Initial_List_Capacity));
			this.WorkersNow = this.WorkerFrame.Now;

			this.QueuedWorkerChanges = new Queue<Action>(Initial_Queue_Capacity);
		}

		public void Reset()
		{
			foreach (var worker in this.WorkersNow)
			{
				worker.Reset();
			}

			_totalContinues = 0;
			_totalElapsed = 0;

			(this.Public as ICollection<KeyValuePair<string, object>>).Clear();
		}

		private Worker _defaultWorker;

		public Worker DefaultWorker
		{
			get => _defaultWorker;
			// Setting null removes the current default worker; setting a worker adds it and makes
			// it the default. Remove clears _defaultWorker itself when it removes that worker.
			set
			{
				if (value == null)
				{
					this.Remove(_defaultWorker);
				}
				else
				{
					this.Add(value);
					_defaultWorker = value;
				}
			}
		}

		public int WorkerCount => this.WorkersNow.Count;

		/// <summary>
		/// Workers are detached from the group at once, but clearing the list is queued during a
		/// continue. When the queued clear runs inside the drain in Continue, the default worker
		/// re-add is queued again and handled by the same drain loop.
		/// </summary>
		public void Clear(bool keepDefaultWorker = true)
		{
			foreach(var worker in this.WorkersNow)
			{
				worker.WorkGroup = null;
			}

			this.QueueWorkerListChange(() =>
			{
				WorkersNow.Clear();
				if (keepDefaultWorker && _defaultWorker != null)
				{
					Add(_defaultWorker);
				}
			});
		}

		public bool Has(Worker worker) => this.WorkersNow.Contains(worker);

		/// <summary>
		/// A worker already in the list is returned unchanged. Otherwise it leaves any previous
		/// group and joins this one at once, while the list insertion may be queued. The second
		/// Contains check prevents a duplicate entry when the same worker is added twice during one
		/// continue.
		/// </summary>
		public Worker Add(Worker worker)
		{
			if (this.WorkersNow.Contains(worker))
				return worker;

			worker.WorkGroup?.Remove(worker);

			worker.WorkGroup = this;

			this.QueueWorkerListChange(() =>
			{
				if (!this.WorkersNow.Contains(worker))
					this.WorkersNow.Add(worker);
			});
			return worker;
		}

		public void Remove(Worker worker)
		{
			if (!this.WorkersNow.Contains(worker))
				return;

			worker.WorkGroup = null;

			if (object.ReferenceEquals(worker, _defaultWorker))
				_defaultWorker = null;

			this.QueueWorkerListChange(() => { this.WorkersNow.Remove(worker); });
		}

		/// <summary>
		/// Continue reads the current list by index, so edits made during a continue have to wait
		/// until the swap is done.
		/// </summary>
		private void QueueWorkerListChange(Action action) //Must be called (and executed) immediately unless continuing
		{
			if (!this.isContinuing)
			{
				action.Invoke();
				RefreshWorkerOrder();
			}
			else
			{
				this.QueuedWorkerChanges.Enqueue(action);
			}
		}

		internal void RefreshWorkerOrder()
		{
			if(this.isContinuing)
				return;

			// Negating the comparison sorts by descending priority, so priority 5 comes before
			// priority 2; List.Sort is not stable, so workers with equal priority may change
			// order.
			this.WorkersNow.Sort((workerA, workerB) => -workerA.Priority.CompareTo(workerB.Priority));
		}

		public Worker this[int index] => 0 <= index && index < this.WorkersNow.Count ? this.WorkersNow[index] : null;

		public Worker this[string name] => this.GetWorkerByName(name);

		public bool HasWorkerNamed(string name) => this.GetWorkerIndexByName(name) != -1;

		/// <summary>
		/// Returns the index of the first worker whose name matches by string equality, or -1 when
		/// there is none.
		/// </summary>
		private int GetWorkerIndexByName(string name)
		{
			for (int index = 0; index < this.WorkersNow.Count; index++)
			{
				if (this.WorkersNow[index].Name == name)
					return index;
			}

			return -1;
		}

		private Worker GetWorkerByName(string name)
		{
			int index = this.GetWorkerIndexByName(name);
			return index == -1 ? null : this.WorkersNow[index];
		}

		double ITimekeeper.Elapsed => this.TotalElapsed;

		
		public ITimekeeper Timekeeper => this;

		//Public info:
		
		object IWorkerPublicInfo.Public => this.Public;

		
		ITuple IWorkerPublicInfo.Arguments => EmptyArguments.Instance;
		
		object IWorkerPublicInfo.ReturnValue => null;
		
		string IWorkerPublicInfo.Name => null;

		
		bool IWorkerPublicInfo.IsTransient => false;

		
		bool IWorkerPublicInfo.IsVital => false;

		
		IWorkerPublicInfo IWorkerPublicInfo.Group => null;
		
		IWorkerPublicInfo IWorkerPublicInfo.Peer(string name) => null;

		
		IWorkerOutputDevice IWorkerPublicInfo.Output => this.Output;
		
		IWorkerControl IWorkerPublicInfo.RequestControl() => null;

		
		public bool IsStarted
		{
			get
			{
				foreach (var worker in this.WorkersNow)
				{
					if (worker.IsStarted)
						return true;
				}

				return false;
			}
		}
		/// <summary>
		/// True only when at least one vital worker exists and all vital workers are aborted, so a
		/// group with no vital workers is never aborted. Example: two vital workers with one
		/// aborted gives false.
		/// </summary>
		public bool IsAborted
		{
			get
			{
				int vitalCount = 0;
				int vitalAbortedCount = 0;

				foreach (var worker in this.WorkersNow)
				{
					if(!worker.IsVital)
						continue;

					vitalCount++;
					if (worker.IsAborted)
						vitalAbortedCount++;
				}

				return vitalCount > 0 && vitalAbortedCount == vitalCount;
			}
		}
		public bool IsPaused => false;

		
		/// <summary>
		/// True as soon as any single worker is done, not only when all of them are.
		/// </summary>
		public bool IsDone
		{
			get
			{
				foreach (var worker in this.WorkersNow)
				{
					if (worker.IsDone)
						return true;
				}

				return false;
			}
		}
		public bool IsFinished =>
				   this.IsDone || this.IsAborted;

		public bool IsContinuable
		{
			get
			{
				foreach (var worker in this.WorkersNow)
				{
					if (worker.IsContinuable)
						return true;
				}

				return false;
			}
		}
		/// <summary>
		/// True only if every worker is set up, so an empty group counts as set up.
		/// </summary>
		public bool IsSetup
		{
			get
			{
				foreach (var worker in this.WorkersNow)
				{
					if (!worker.IsSetup)
						return false;
				}

				return true;
			}
		}
		public int WatchCount
		{
			get
			{
				int count = 0;
				foreach (var worker in this.WorkersNow)
				{
					count += worker.WatchCount;
				}

				return count;
			}
		}
		public int StepCount
		{
			get
			{
				int count = 0;
				foreach (var worker in this.WorkersNow)
				{
					count += worker.StepCount;
				}

				return count;
			}
		}

		public int StepsTaken
		{
			get
			{
				int count = 0;
				foreach (var worker in this.WorkersNow)
				{
					count += worker.StepsTaken;
				}

				return count;
			}
		}

		public int TotalContinues => this._totalContinues;
		public double TotalElapsed => this._totalElapsed;

		int IWorkGroupInternalInfo.QueuedWorkerChangeCount => this.QueuedWorkerChanges.Count;

		IReadOnlyList<Worker> IWorkGroupInternalInfo.Workers => this.WorkersNow;

		private int _continuedWorkers;
		public int WorkersLastContinued => _continuedWorkers;

		internal bool isContinuing;
		public void Continue(float elapsed)
		{
			// A call made while a continue is already running returns at once.
			if (this.isContinuing)
				return;

			this._totalContinues++;
			this._totalElapsed += elapsed;

			this._continuedWorkers = 0;

			//Read from the current frame:
			IReadOnlyList<Worker> workersNow = this.WorkerFrame.Now;
			// The count is fixed here; list edits requested during the loop are queued, so they
			// cannot change the list being read.
			int workersNowCount = workersNow.Count;

			if (workersNowCount == 0)
				return;

			//Write to the next frame:
			List<Worker> workersNext = this.WorkerFrame.Next;
			workersNext.Clear();

			int vitalCount = 0;
			int vitalFinishedCount = 0;

			// From here on, Add, Remove and Clear queue their edits and RefreshWorkerOrder does
			// nothing.
			this.isContinuing = true;

			int buffer = 0;
			while (buffer < workersNowCount)
			{
				var worker = workersNow[buffer];

				if (worker.IsContinuable)
				{
					worker.Continue(elapsed);
					this._continuedWorkers++;
				}

				if (worker.IsVital)
				{
					vitalCount++;
					if(worker.IsFinished)
						vitalFinishedCount++;
				}

				// A worker is kept unless it is both finished and transient, so a finished worker
				// that is not transient stays in the list.
				if (!worker.IsFinished || !worker.IsTransient)
					workersNext.Add(worker);

				buffer++;
			}

			// When every vital worker has finished, each worker that is neither ambient nor vital
			// is aborted, and aborted transient workers are dropped from the next list. With no
			// vital workers, both counts are 0, so this branch runs on every continue.
			if (vitalFinishedCount >= vitalCount)
			{
				buffer = 0;
				while (buffer < workersNowCount)
				{
					var worker = workersNow[buffer];

					if (!worker.IsAmbient && !worker.IsVital)
					{
						worker.Abort();
						if (worker.IsTransient)
							workersNext.Remove(worker);
					}

					buffer++;
				}
			}

			//End of frames:
			this.WorkerFrame.Swap(out this.WorkersNow);
			//Clear the previous frame:
			this.WorkerFrame.Next.Clear();

			// Queued edits run while isContinuing is still true, so any edits they request in turn
			// are queued and handled by this same loop.
			var queuedWorkerChanges = this.QueuedWorkerChanges.Count;
			if (queuedWorkerChanges > 0)
			{
				while (this.QueuedWorkerChanges.Count > 0)
				{
					this.QueuedWorkerChanges.Dequeue().Invoke();
				}

				this.isContinuing = false;
				this.RefreshWorkerOrder();
			}
			else 
			{
				// Without queued edits, the count can change only when workers were dropped, and
				// only then is the list re-sorted.
				if(workersNowCount != this.WorkersNow.Count)
				{
					this.isContinuing = false;
					this.RefreshWorkerOrder();
				}
				else
				{
					this.isContinuing = false;
				}
			}
		}
	}

}
