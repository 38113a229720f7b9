// Stand-in for the storage driver middleware (a device): see README.md, Stand-ins.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using StorageModel.Data;

namespace StorageManager
{
    public interface IMiddlewareManager
    {
        event EventHandler MiddlewareInitialized;
        bool IsMiddlewareInitialized { get; }
        Task Init(bool useMockStorageDataProvider, string mockReadStatusFileName, string mockWriteStatusFileName, string productId);
        Task EnableOptane(uint fastDiskId, uint slowDiskId, Action<uint> reportProgress);
        Task DisableOptane(Action<uint> reportProgress);
        void Restart();
    }

    /// <summary>
    /// Reads the machine's state from the read file; a change of the volume is written to the write
    /// file and waits there until Restart applies it to the state.
    /// </summary>
    public class MiddlewareManager : IMiddlewareManager
    {
        public static MiddlewareManager Instance { get; } = new MiddlewareManager();

        private string _stateFile;
        private string _pendingFile;

        public event EventHandler MiddlewareInitialized;
        internal event EventHandler DataChanged;

        public bool IsMiddlewareInitialized { get; private set; }

        internal SystemState State { get; private set; }

        public Task Init(bool useMockStorageDataProvider, string mockReadStatusFileName, string mockWriteStatusFileName, string productId)
        {
            return Task.Run(() =>
            {
                // Only the mock provider works in this stub, and any other choice throws; the
                // middleware it imitates would read the installed storage driver instead.
                if (!useMockStorageDataProvider)
                {
                    throw new NotSupportedException("No storage driver is installed to read the system state from.");
                }

                _stateFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, mockReadStatusFileName);
                _pendingFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, mockWriteStatusFileName);
                State = Load();
                IsMiddlewareInitialized = true;
                MiddlewareInitialized?.Invoke(this, EventArgs.Empty);
                DataChanged?.Invoke(this, EventArgs.Empty);
            });
        }

        public async Task EnableOptane(uint fastDiskId, uint slowDiskId, Action<uint> reportProgress)
        {
            var fastDisk = State.Disks.FirstOrDefault(d => d.Id == fastDiskId);
            var slowDisk = State.Disks.FirstOrDefault(d => d.Id == slowDiskId);
            if (State.Volume.IsOptaneEnabled)
            {
                throw new InvalidOperationException("The volume is already enabled or waits for a restart.");
            }
            if (fastDisk == null || slowDisk == null || !new DiskPair(fastDisk, slowDisk).IsValid)
            {
                throw new InvalidOperationException($"Disks {fastDiskId} and {slowDiskId} make no valid pair.");
            }

            await RunOperation(reportProgress);
            Save(new PendingOperation { Enable = true, FastDiskId = fastDiskId, SlowDiskId = slowDiskId }, _pendingFile);
            Reload();
        }

        public async Task DisableOptane(Action<uint> reportProgress)
        {
            if (!State.Volume.IsOptaneEnabled || State.Volume.IsRestartPending)
            {
                throw new InvalidOperationException("The volume is not enabled or waits for a restart.");
            }

            await RunOperation(reportProgress);
            Save(new PendingOperation { Enable = false }, _pendingFile);
            Reload();
        }

        /// <summary>
        /// The system comes back with the waiting change applied.
        /// </summary>
        public void Restart()
        {
            if (File.Exists(_pendingFile))
            {
                var state = Read<SystemState>(_stateFile);
                Apply(Read<PendingOperation>(_pendingFile), state.Volume);
                Save(state, _stateFile);
                File.Delete(_pendingFile);
            }

            Reload();
        }

        private static async Task RunOperation(Action<uint> reportProgress)
        {
            // This stub fakes the progress of an operation: it gives eleven reports, from 0 to 100
            // in steps of 10, 20 ms apart, whatever the disks, where a real device reports as the
            // change itself goes on.
            for (uint progress = 0; progress <= 100; progress += 10)
            {
                reportProgress(progress);
                await Task.Delay(20);
            }
        }

        private void Reload()
        {
            State = Load();
            DataChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// While a change waits for a restart the volume counts as enabled, with the disks it joins.
        /// </summary>
        private SystemState Load()
        {
            var state = Read<SystemState>(_stateFile);
            if (File.Exists(_pendingFile))
            {
                Apply(Read<PendingOperation>(_pendingFile), state.Volume);
                state.Volume.IsOptaneEnabled = true;
                state.Volume.IsRestartPending = true;
            }

            return state;
        }

        private static void Apply(PendingOperation pending, OptaneStatus volume)
        {
            volume.IsOptaneEnabled = pending.Enable;
            if (pending.Enable)
            {
                volume.FastDiskId = pending.FastDiskId;
                volume.SlowDiskId = pending.SlowDiskId;
            }
        }

        private static T Read<T>(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        private static void Save<T>(T value, string fileName)
        {
            using (var stream = File.Create(fileName))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, value);
            }
        }
    }
}
