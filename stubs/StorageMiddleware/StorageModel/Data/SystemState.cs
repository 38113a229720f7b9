// Stand-in for the storage driver middleware (a device): see README.md, Stand-ins.
using System.Collections.Generic;
using System.Xml.Serialization;

namespace StorageModel.Data
{
    /// <summary>
    /// The machine's state as the state file holds it.
    /// </summary>
    public class SystemState
    {
        [XmlAttribute] public ulong InstalledPhysicalMemory { get; set; }
        [XmlElement("Disk")] public List<Disk> Disks { get; set; } = new List<Disk>();
        public OptaneStatus Volume { get; set; }
        [XmlElement("Statistics")] public List<OptaneStatistics> Statistics { get; set; } = new List<OptaneStatistics>();
    }

    /// <summary>
    /// A change of the volume that waits for a restart, as the status file holds it.
    /// </summary>
    public class PendingOperation
    {
        [XmlAttribute] public bool Enable { get; set; }
        [XmlAttribute] public uint FastDiskId { get; set; }
        [XmlAttribute] public uint SlowDiskId { get; set; }
    }
}
