/*
 * Runs background operations one at a time, in queue order. The constructor starts a polling
 * worker. Whenever the task worker is idle and the queue holds work, the poller dequeues the next
 * operation into _currentTask and starts the task worker. While that operation runs, its progress
 * and work events report a pending cancellation back to it. Errors it throws are stored in
 * LastError and raised through the exception event. Both EnqueueTask and RunTask lock on the queue
 * object itself.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.ComponentModel
{
	public class SerialTaskHandler : IDisposable
	{
		private BackgroundWorker _taskHandlerBackgroundWorker;
		private BackgroundWorker _currentTaskBackgroundWorker;
		private IBackgroundOperation _currentTask;

		private event EventHandler<EventArgs<Exception>> _exceptionRaisedEventHandler;

		private Exception _lastError;

		private Queue<IBackgroundOperation> _taskQueue;
		/// <summary>
		/// Any negative value means the queue has no limit, and zero rejects every task.
		/// </summary>
		private int _maxTaskQueueSize = -1;

		public SerialTaskHandler()
		{
			_currentTaskBackgroundWorker = new BackgroundWorker();
			_currentTaskBackgroundWorker.WorkerSupportsCancellation = true;
			_currentTaskBackgroundWorker.DoWork += new DoWorkEventHandler(_currentTaskBackgroundWorker_DoWork);
			_currentTaskBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_currentTaskBackgroundWorker_RunWorkerCompleted);

			_taskQueue = new Queue<IBackgroundOperation>();

			_taskHandlerBackgroundWorker = new BackgroundWorker();
			_taskHandlerBackgroundWorker.WorkerSupportsCancellation = true;
			_taskHandlerBackgroundWorker.DoWork += new DoWorkEventHandler(_taskHandlerBackgroundWorker_DoWork);
			_taskHandlerBackgroundWorker.RunWorkerAsync();
		}

		/// <summary>
		/// This sets the limit after the poller has already started. For example, a value of 3
		/// refuses a fourth pending task.
		/// </summary>
		public SerialTaskHandler(int initialTaskQueueSize) : this()
		{
			_maxTaskQueueSize = initialTaskQueueSize;
		}

		public event EventHandler<EventArgs<Exception>> ExceptionRaisedEventHandler
		{
			add
			{
				_exceptionRaisedEventHandler += value;
			}
			remove
			{
				_exceptionRaisedEventHandler -= value;
			}
		}

		public Exception LastError
		{
			get
			{
				return _lastError;
			}
		}

		public int MaxTaskQueueSize
		{
			get
			{
				return _maxTaskQueueSize;
			}

			set
			{
				_maxTaskQueueSize = value;
			}
		}

		/// <summary>
		/// Returns false without queuing when the limit is reached. The lock keeps the count check
		/// and the enqueue together relative to the poller's dequeue.
		/// </summary>
		public bool EnqueueTask(IBackgroundOperation task)
		{
			try
			{
				Monitor.Enter(_taskQueue);

				return enqueueTask(task);
			}
			finally
			{
				Monitor.Exit(_taskQueue);
			}
		}

		/// <summary>
		/// Rebuilds the queue with the new task first and the earlier tasks after it, in their
		/// original order. Cancellation is only requested, so the running operation stops early
		/// only if it raises its events and respects Cancel. enqueueTask's result is ignored here:
		/// with a limit of 2 and two pending tasks, only the new task and the first old one are
		/// kept.
		/// </summary>
		public void RunTask(IBackgroundOperation task)
		{
			try
			{
				Monitor.Enter(_taskQueue);

				if (_currentTaskBackgroundWorker.IsBusy)
				{
					_currentTaskBackgroundWorker.CancelAsync();
				}

				Queue<IBackgroundOperation> old = new Queue<IBackgroundOperation>();

				while (_taskQueue.Count > 0)
				{
					old.Enqueue(_taskQueue.Dequeue());
				}

				enqueueTask(task);

				while (old.Count > 0)
				{
					enqueueTask(old.Dequeue());
				}
			}
			finally
			{
				Monitor.Exit(_taskQueue);
			}
		}

		private void _taskHandlerBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			// The loop polls every half second until Dispose requests cancellation.
			while (!_taskHandlerBackgroundWorker.CancellationPending)
			{
				Thread.Sleep(500);

				if (!_currentTaskBackgroundWorker.IsBusy && _taskQueue.Count > 0)
				{
					try
					{
						Monitor.Enter(_taskQueue);

						_currentTask = _taskQueue.Dequeue();
						_currentTaskBackgroundWorker.RunWorkerAsync();
					}
					finally
					{
						Monitor.Exit(_taskQueue);
					}
				}
			}
		}

		/// <summary>
		/// The caller must hold the lock on _taskQueue.
		/// </summary>
		private bool enqueueTask(IBackgroundOperation task)
		{
			if (_maxTaskQueueSize < 0 || _taskQueue.Count < _maxTaskQueueSize)
			{
				_taskQueue.Enqueue(task);

				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Only failures are reported; successful or cancelled runs raise nothing. LastError keeps
		/// the most recent failure and is not cleared.
		/// </summary>
		private void _currentTaskBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error != null)
			{
				_lastError = e.Error;

				if (_exceptionRaisedEventHandler != null)
				{
					_exceptionRaisedEventHandler(this, new EventArgs<Exception>(_lastError));
				}
			}
		}

		/// <summary>
		/// Runs on a worker thread and reads the _currentTask that the poller set just before
		/// starting this worker.
		/// </summary>
		private void _currentTaskBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				_currentTask.ProgressChanged += new CancelEventHandler(_currentTask_CancelEventHandler);
				_currentTask.WorkChanged += new CancelEventHandler(_currentTask_CancelEventHandler);

				_currentTask.DoWork();
			}
			finally
			{
				// These removals work because delegates compare equal when their target and method
				// match.
				_currentTask.ProgressChanged -= new CancelEventHandler(_currentTask_CancelEventHandler);
				_currentTask.WorkChanged -= new CancelEventHandler(_currentTask_CancelEventHandler);
			}
		}

		private void _currentTask_CancelEventHandler(object sender, CancelEventArgs e)
		{
			if (_currentTaskBackgroundWorker.CancellationPending)
			{
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Unhooks the handlers and asks both workers to stop. It then pumps Windows messages until
		/// both finish, so an operation that ignores cancellation keeps Dispose waiting.
		/// </summary>
		public void Dispose()
		{
			_currentTaskBackgroundWorker.DoWork -= new DoWorkEventHandler(_currentTaskBackgroundWorker_DoWork);
			_currentTaskBackgroundWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(_currentTaskBackgroundWorker_RunWorkerCompleted);

			_taskHandlerBackgroundWorker.DoWork -= new DoWorkEventHandler(_taskHandlerBackgroundWorker_DoWork);

			_taskHandlerBackgroundWorker.CancelAsync();
			_currentTaskBackgroundWorker.CancelAsync();

			while (_currentTaskBackgroundWorker.IsBusy || _taskHandlerBackgroundWorker.IsBusy)
			{
				Application.DoEvents();
			}

			_currentTaskBackgroundWorker.Dispose();
			_taskHandlerBackgroundWorker.Dispose();
		}
	}
}
