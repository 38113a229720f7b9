// Stand-in for the storage driver middleware (a device): see README.md, Stand-ins.
using System;
using System.Xml.Serialization;

namespace StorageModel.Data
{
    /// <summary>
    /// The cache's hit rate and its data migrations.
    /// </summary>
    public class OptaneStatistics
    {
        [XmlAttribute] public DateTime LastMigrationStart { get; set; }
        [XmlAttribute] public DateTime LastMigrationEnd { get; set; }
        [XmlAttribute] public DateTime MigrationStart { get; set; }
        [XmlAttribute] public bool IsMigrationInProgress { get; set; }
        [XmlAttribute] public double HitRate { get; set; }

        public bool IsLastMigrationValid => LastMigrationEnd != default(DateTime);
        public bool IsNextMigrationValid => MigrationStart != default(DateTime);
    }
}
