// Stand-in for the storage driver middleware (a device): see README.md, Stand-ins.
namespace StorageModel.Data
{
    /// <summary>
    /// A cache module (fast disk) and the drive it would accelerate (slow disk).
    /// </summary>
    public class DiskPair
    {
        public DiskPair(Disk fastDisk, Disk slowDisk)
        {
            FastDisk = fastDisk;
            SlowDisk = slowDisk;
        }

        public Disk FastDisk { get; }
        public Disk SlowDisk { get; }

        /// <summary>
        /// A cache module can accelerate a drive that is no cache module and at least as large.
        /// </summary>
        public bool IsValid => FastDisk.IsOptaneMemoryDisk && !SlowDisk.IsOptaneMemoryDisk
                               && SlowDisk.TotalSizeInBytes >= FastDisk.TotalSizeInBytes;
    }
}
