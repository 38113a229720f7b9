// Stand-in for the storage driver middleware (a device): see README.md, Stand-ins.
using StorageManager;
using StorageModel.Data;

namespace StorageModel
{
    public interface ISystemDataManager
    {
        SystemData SystemData { get; }
    }

    public class SystemDataManager : ISystemDataManager
    {
        public static SystemDataManager Instance { get; } = new SystemDataManager(MiddlewareManager.Instance);

        public SystemDataManager(MiddlewareManager middlewareManager)
        {
            SystemData = new SystemData(middlewareManager);
        }

        public SystemData SystemData { get; }
    }

    /// <summary>
    /// The disks, the volume and the statistics of the middleware's current state.
    /// </summary>
    public class SystemData
    {
        private readonly MiddlewareManager _middlewareManager;

        internal SystemData(MiddlewareManager middlewareManager)
        {
            _middlewareManager = middlewareManager;
            Disks = new DataCollection<Disk>(() => middlewareManager.State?.Disks);
            OptanesStatus = new DataCollection<OptaneStatus>(() => middlewareManager.State?.Volume == null ? null : new[] { middlewareManager.State.Volume });
            OptaneStatistics = new DataCollection<OptaneStatistics>(() => middlewareManager.State?.Statistics);
            middlewareManager.DataChanged += (sender, e) =>
            {
                Disks.StorageDataProvider_DataChanged(sender, e);
                OptanesStatus.StorageDataProvider_DataChanged(sender, e);
                OptaneStatistics.StorageDataProvider_DataChanged(sender, e);
            };
        }

        public DataCollection<Disk> Disks { get; }
        public DataCollection<OptaneStatus> OptanesStatus { get; }
        public DataCollection<OptaneStatistics> OptaneStatistics { get; }
        public ulong InstalledPhysicalMemory => _middlewareManager.State?.InstalledPhysicalMemory ?? 0;
    }
}
