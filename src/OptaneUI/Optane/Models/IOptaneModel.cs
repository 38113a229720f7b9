/*
 * Contract for the Optane model that the views use. It has settable status and progress, the last
 * error, the requirement checks, the disk pairs, and the chosen fast and slow disks. It raises
 * events for status and disk changes. It also offers asynchronous enable, disable and checker
 * validation, plus a reboot request.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OptaneUI.Optane.Checker.Models.Interfaces;
using StorageModel.Data;
using Utils.Enums;
using Utils.Errors;
using Disk = StorageModel.Data.Disk;

namespace OptaneUI.Optane.Models
{
    public interface IOptaneModel
    {
        OptaneStatusEnum Status { get; set; }
        uint Progress { get; set; }
        OptaneError Error { get; }

        ICheckerModel CheckerModel { get; }

        IEnumerable<DiskPair> DiskPairs { get; }
        OptaneStatus OptaneVolume { get; }
        Disk SlowDisk { get; }
        Disk FastDisk { get; }

        ulong InstalledPhysicalMemory { get; }

        bool DataDriveSupported { get; }

        event EventHandler<Utils.EventArgs.OptaneStatusChangedEventArgs> StatusChanged;
        event EventHandler DisksChanged;

        void PrepareEnabling(uint? fastDiskId, uint? slowDiskId);

        Task EnableOptane();
        Task DisableOptane();
        void Reboot();

        Task CheckerValidation();
    }
}
