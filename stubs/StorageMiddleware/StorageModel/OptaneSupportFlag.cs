// Stand-in for the storage driver middleware (a device): see README.md, Stand-ins.
using System;

namespace StorageModel
{
    /// <summary>
    /// What of the platform supports Optane memory.
    /// </summary>
    [Flags]
    public enum OptaneSupportFlag
    {
        None = 0,
        Cpu = 1,
        Os = 2,
        Pch = 4,
        PreOs = 8,
        DataDrive = 16
    }
}
