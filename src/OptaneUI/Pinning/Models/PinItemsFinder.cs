/*
 * Rebuilds a FileSystemItem tree of pinned files for one volume in the background and reports
 * percentage progress. Refresh cancels any earlier run, creates a new root for the volume, and
 * starts four crawling tasks. These pull PinFile entries from one shared enumerator and insert
 * each path under the root. A further task waits for the crawlers and then clears InProgress.
 * Changes to progress and to the running flag are raised through ProgressOfRefreshUpdated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Intel.Optane.Pinning;
using Log4Net = Utils.Logging.Log4NetMediator;

namespace OptaneUI.Pinning.Models
{
    class PinItemsFinder : IPinItemsFinder
    {
        static readonly uint _NUM_OF_THREADS = 4;

        #region Members
        private readonly object _taskLock = new object();
        private readonly object _progressLock = new object();
        /// <summary>
        /// Not initially owned; Refresh tries it with a zero timeout, so a call made while another
        /// Refresh is still setting up returns at once and does nothing.
        /// </summary>
        readonly Mutex _operationMutex = new Mutex(false);
        IEnumerator<PinFile> _inputIterator;
        CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        Task[] _tasks = new Task[_NUM_OF_THREADS];        
        Task _waitingTask;
        /// <summary>
        /// Items processed so far, counting the root, measured against _totalItemCount, which is
        /// EstimatedCount plus one for the root.
        /// </summary>
        int _processedItems = 0;
        int _totalItemCount;
        byte _progressOfRefresh;
        bool _inProgress;
        #endregion

        #region Properties
        public byte ProgressOfRefresh
        {
            get => _progressOfRefresh;
            set
            {
                lock (_progressLock)
                {
                    // Equal values and decreases are dropped so racing tasks cannot move progress
                    // backwards, but 0 is always taken as a reset; e.g. from 50, a set to 30 is
                    // ignored while 0 is applied.
                    if (value == _progressOfRefresh || (value != 0 && value < _progressOfRefresh))
                    {
                        return;
                    }
                    _progressOfRefresh = value;
                }
                ProgressOfRefreshUpdated?.Invoke(this, new ProgressUpdatedEventArgs(_progressOfRefresh, InProgress));
            }
        }
        public bool InProgress
        {
            get => _inProgress;
            private set
            {
                lock (_progressLock)
                {
                    if (_inProgress == value)
                    {
                        return;
                    }
                    _inProgress = value;
                }
                ProgressOfRefreshUpdated?.Invoke(this, new ProgressUpdatedEventArgs(ProgressOfRefresh, value));
            }
        }
        public FileSystemItem RootItem { get; private set; }
        #endregion

        #region Events
        public event EventHandler<ProgressUpdatedEventArgs> ProgressOfRefreshUpdated;
        #endregion

        #region Public Methods
        public void Refresh(IPinnedFilesCollection pinnedFilesCollection, string optaneVolumeName)
        {
            if (!_operationMutex.WaitOne(0))
            {
                return;
            }

            try
            {
                // Cancel previous task and wait for it, and for its waiter, to finish, so the
                // waiter cannot clear InProgress after this run sets it.
                _cancellationTokenSource.Cancel();
                try
                {
                    _waitingTask?.Wait();
                    WaitForRefresh();
                }
                catch (AggregateException ex)
                {
                    // The previous run's failure was rethrown to whoever waited for that run; it
                    // does not stop this one.
                    Log4Net.Logger.Warn("Previous pinned files refresh failed.", ex);
                }
                // With the array cleared, WaitForRefresh sees no work for this run until
                // StartUpdate fills it.
                Array.Clear(_tasks, 0, _tasks.Length);
                _waitingTask = null;

                // Add selected NTFS volume and pinned files.
                RootItem = new FileSystemItem(optaneVolumeName.ToUpper(), PinState.PartiallyPinned, true);
                // The root counts as one item already processed; e.g. EstimatedCount 9 gives a
                // total of 10, and the first crawled item raises progress to 2*100/10 = 20.
                _processedItems = 1;
                _totalItemCount = 1;
                ProgressOfRefresh = 0;

                // With no collection, only the bare volume root remains, no tasks start and
                // InProgress is not set.
                if (pinnedFilesCollection != null)
                {
                    _totalItemCount = pinnedFilesCollection.EstimatedCount + 1;
                    _inputIterator = pinnedFilesCollection.GetEnumerator();
                    StartUpdate(RootItem);
                }
            }
            finally
            {
                _operationMutex.ReleaseMutex();
            }
        }

        public void WaitForRefresh()
        {
            try
            {
                // Returning here still runs the finally block, so InProgress is cleared even when
                // there are no tasks.
                if (_tasks.All(x => x == null))
                {
                    return;
                }                

                Task.WaitAll(
                    _tasks
                    .Where(t => t != null)
                    .ToArray()
                    );
            }
            catch (AggregateException ex)
            {
                // If any inner exception is a cancellation, the whole aggregate is only logged.
                // TaskCanceledException derives from OperationCanceledException. Otherwise the
                // aggregate is rethrown to the caller.
                if (ex.InnerExceptions.Any(x => x is OperationCanceledException))
                {
                    Log4Net.Logger.Warn("Pinned files refresh was cancelled.");
                }                    
                else
                {
                    throw;
                }                
            }
            finally
            {
                InProgress = false;
            }
        }
        #endregion

        #region Private methods

        private void StartUpdate(FileSystemItem rootNode)
        {
            //get new token.
            _cancellationTokenSource = new CancellationTokenSource();

            // start tasks.
            InProgress = true;
            // Every crawler gets the token of the new source, so the next Refresh's Cancel stops
            // them all. The waiting task started afterwards keeps any exception WaitForRefresh
            // rethrows until the next Refresh waits on it.
            for (int i = 0; i < _NUM_OF_THREADS; i++)
            {
                CancellationToken cancellationToken = _cancellationTokenSource.Token;
                _tasks[i] = Task.Run(()=> { CrawlingTask(rootNode, cancellationToken); }, cancellationToken);
            }
            // start task to await others.            
            _waitingTask = Task.Run(() => { WaitForRefresh(); } );            
        }

        private void CrawlingTask(FileSystemItem rootNode, CancellationToken token)
        {
            for (var currentItem = GetItemToProcess(); currentItem != null; currentItem = GetItemToProcess())
            {
                // The token is checked after an item is taken, so the item fetched when
                // cancellation fires is dropped unadded.
                token.ThrowIfCancellationRequested();
                // All tasks insert into the same tree concurrently; FileSystemItem guards each
                // node's child map with its own lock.
                rootNode.AddNewItem(currentItem.Name);
                IncreaseProgress();
            }
        }
        
        private void IncreaseProgress()
        {
            lock (_taskLock)
            {
                _processedItems++;
                // Integer percentage, held at 100 when there are more items than EstimatedCount.
                ProgressOfRefresh = (byte)Math.Min(100, (_processedItems * 100) / _totalItemCount);
            }
        }

        private PinFile GetItemToProcess()
        {
            PinFile nextItem = null;
            lock (_taskLock)
            {
                // MoveNext and Current are read together under _taskLock, so each PinFile goes to
                // exactly one task. Null ends a task's loop once the enumerator is exhausted or
                // unset.
                if (_inputIterator != null && _inputIterator.MoveNext())
                {
                    nextItem = _inputIterator.Current;
                }                
            }
            return nextItem;
        }
        #endregion
    }
}
