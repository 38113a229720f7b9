// Stand-in for the storage driver middleware (a device): see README.md, Stand-ins.
using System.Xml.Serialization;

namespace StorageModel.Data
{
    public class Disk
    {
        [XmlAttribute] public uint Id { get; set; }
        [XmlAttribute] public string ModelName { get; set; }
        [XmlAttribute] public ulong TotalSizeInBytes { get; set; }
        [XmlAttribute] public bool IsOptaneMemoryDisk { get; set; }
        [XmlAttribute] public string ScsiAddress { get; set; }
        [XmlAttribute] public string Firmware { get; set; }
        [XmlAttribute] public bool DoesFirmwareNeedUpdate { get; set; }

        public override string ToString() => ModelName;
    }
}
