// Stand-in for the storage driver middleware (a device): see README.md, Stand-ins.
using System.Xml.Serialization;
using StorageCommon;
using Utils.Enums;

namespace StorageModel.Data
{
    /// <summary>
    /// The Optane volume: what the platform supports, and which disks it joins when enabled.
    /// </summary>
    public class OptaneStatus
    {
        [XmlAttribute] public OptaneSupportFlag OptaneSupport { get; set; }
        [XmlAttribute] public bool IsOptaneEnabled { get; set; }
        [XmlAttribute] public uint FastDiskId { get; set; }
        [XmlAttribute] public uint SlowDiskId { get; set; }
        [XmlAttribute] public NgsaVolumeConcatStateDomain ConcatenationType { get; set; }

        /// <summary>
        /// A change of the volume is written and waits for the system to restart.
        /// </summary>
        [XmlIgnore] public bool IsRestartPending { get; set; }

        public OptaneStatusEnum GetCorrectEnabledStatus()
        {
            return IsRestartPending ? OptaneStatusEnum.RestartRequired : OptaneStatusEnum.Enabled;
        }
    }
}
