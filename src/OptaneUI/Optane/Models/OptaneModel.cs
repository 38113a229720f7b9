/*
 * Keeps the single status of the cache volume and moves it through each operation. EnableOptane,
 * DisableOptane, Reboot and CheckerValidation all end by deriving the status from the first volume
 * record, or by Fail on an exception. Every change goes through SetStatus, which raises
 * StatusChanged with old and new status, progress and the running flags. PrepareEnabling must come
 * before EnableOptane, which reads the disk ids it stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OptaneUI.Optane.Checker.Enums;
using OptaneUI.Optane.Checker.Models;
using OptaneUI.Optane.Checker.Models.Interfaces;
using StorageManager;
using StorageModel;
using StorageModel.Data;
using Utils.Enums;
using Utils.Errors;
using Utils.EventArgs;
using Utils.Logging;
using WpfResources.Utils;

namespace OptaneUI.Optane.Models
{
    /// <summary>
    /// The program's one Optane model over the middleware: the disks, the volume, the checks and
    /// the operations, whose progress it reports through StatusChanged.
    /// </summary>
    public class OptaneModel : IOptaneModel
    {
        public static OptaneModel Instance { get; } = new OptaneModel();

        private readonly IMiddlewareManager _middlewareManager;
        private readonly ISystemDataManager _systemDataManager;
        /// <summary>
        /// Stays Initializing until an operation, PrepareEnabling or CheckerValidation sets another
        /// status.
        /// </summary>
        private OptaneStatusEnum _status = OptaneStatusEnum.Initializing;
        /// <summary>
        /// Set only by PrepareEnabling. If it is still null, EnableOptane's .Value throws, and the
        /// catch turns that into EnableFailed.
        /// </summary>
        private uint? _fastDiskToEnableId;
        private uint? _slowDiskToEnableId;

        private OptaneModel()
            : this(MiddlewareManager.Instance, SystemDataManager.Instance, new CheckerModel())
        {
        }

        internal OptaneModel(IMiddlewareManager middlewareManager, ISystemDataManager systemDataManager, ICheckerModel checkerModel)
        {
            _middlewareManager = middlewareManager;
            _systemDataManager = systemDataManager;
            CheckerModel = checkerModel;
            // Any change of the disk collection, whatever its kind, is forwarded as one
            // argument-free DisksChanged.
            _systemDataManager.SystemData.Disks.CollectionChanged += (sender, e) => DisksChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<OptaneStatusChangedEventArgs> StatusChanged;
        public event EventHandler DisksChanged;

        public OptaneStatusEnum Status
        {
            get => _status;
            // Setting Status keeps the current Progress and still raises StatusChanged, even when
            // the value is unchanged.
            set => SetStatus(value, Progress);
        }

        public uint Progress { get; set; }

        public OptaneError Error { get; private set; }

        public ICheckerModel CheckerModel { get; }

        /// <summary>
        /// Each cache module paired with each other disk.
        /// </summary>
        public IEnumerable<DiskPair> DiskPairs
        {
            get
            {
                // Example: disks 1 (cache), 2 and 3 give pairs 1-2 and 1-3. Two cache modules 1
                // and 2 give both 1-2 and 2-1. With no cache module the list is empty.
                var disks = Disks.ToList();
                return disks.Where(fastDisk => fastDisk.IsOptaneMemoryDisk)
                            .SelectMany(fastDisk => disks.Where(slowDisk => slowDisk != fastDisk)
                                                         .Select(slowDisk => new DiskPair(fastDisk, slowDisk)))
                            .ToList();
            }
        }

        /// <summary>
        /// Only the first volume record is used. It is null before any data arrives, which makes
        /// SlowDisk and FastDisk null and DataDriveSupported false.
        /// </summary>
        public OptaneStatus OptaneVolume => _systemDataManager.SystemData.OptanesStatus.FirstOrDefault();

        public Disk SlowDisk => OptaneVolume?.IsOptaneEnabled == true ? GetDisk(OptaneVolume.SlowDiskId) : null;

        public Disk FastDisk => OptaneVolume?.IsOptaneEnabled == true ? GetDisk(OptaneVolume.FastDiskId) : null;

        public ulong InstalledPhysicalMemory => _systemDataManager.SystemData.InstalledPhysicalMemory;

        public bool DataDriveSupported => OptaneVolume?.OptaneSupport.HasFlag(OptaneSupportFlag.DataDrive) == true;

        private IEnumerable<Disk> Disks => _systemDataManager.SystemData.Disks;

        /// <summary>
        /// The cache module chosen for enabling, else the volume's.
        /// </summary>
        public Disk GetFastDiskBeingEnabled()
        {
            // The chosen id wins. If it is unset or no disk has it, this falls back to the enabled
            // volume's cache disk, else null.
            return (_fastDiskToEnableId.HasValue ? GetDisk(_fastDiskToEnableId.Value) : null) ?? FastDisk;
        }

        public void PrepareEnabling(uint? fastDiskId, uint? slowDiskId)
        {
            _fastDiskToEnableId = fastDiskId;
            _slowDiskToEnableId = slowDiskId;
            // Going through the setter raises StatusChanged, so the Optane tab switches to its
            // warning screen.
            Status = OptaneStatusEnum.UserAction;
        }

        public async Task EnableOptane()
        {
            try
            {
                // Status runs Enabling, then InProgressEnable with each reported percentage, then
                // Finalizing at 100, then the volume's own status.
                SetStatus(OptaneStatusEnum.Enabling, 0);
                await _middlewareManager.EnableOptane(_fastDiskToEnableId.Value, _slowDiskToEnableId.Value,
                                                      progress => SetStatus(OptaneStatusEnum.InProgressEnable, progress));
                SetStatus(OptaneStatusEnum.Finalizing, 100);
                TakeVolumeStatus();
            }
            catch (Exception ex)
            {
                Fail(OptaneError.EnableFailed, ex);
            }
        }

        public async Task DisableOptane()
        {
            try
            {
                SetStatus(OptaneStatusEnum.Disabling, 0);
                // Disabling has no Finalizing step; it goes from InProgressDisable straight to the
                // volume status.
                await _middlewareManager.DisableOptane(progress => SetStatus(OptaneStatusEnum.InProgressDisable, progress));
                TakeVolumeStatus();
            }
            catch (Exception ex)
            {
                Fail(OptaneError.DisableFailed, ex);
            }
        }

        public void Reboot()
        {
            _middlewareManager.Restart();
            TakeVolumeStatus();
        }

        /// <summary>
        /// Waits for the checks' verdict, then takes the volume's status.
        /// </summary>
        public async Task CheckerValidation()
        {
            var verdictHandler = EventWaiter.WaitForEvent(out var verdict, () => CheckerModel.Status != CheckStatus.Unknown);
            CheckerModel.StatusChanged += verdictHandler;
            await verdict;
            CheckerModel.StatusChanged -= verdictHandler;
            TakeVolumeStatus();
        }

        private Disk GetDisk(uint id) => Disks.FirstOrDefault(disk => disk.Id == id);

        private void TakeVolumeStatus()
        {
            var volume = OptaneVolume;
            // Anything but an enabled volume, including no volume at all, reads as Disabled. An
            // enabled one takes its status from GetCorrectEnabledStatus.
            Status = volume?.IsOptaneEnabled == true ? volume.GetCorrectEnabledStatus() : OptaneStatusEnum.Disabled;
        }

        private void Fail(OptaneError error, Exception ex)
        {
            Log4NetMediator.Logger.Error($"Optane operation failed: {error}", ex);
            // Error is set before Status, so StatusChanged handlers already see the failure
            // reason.
            Error = error;
            Status = OptaneStatusEnum.FatalException;
        }

        private void SetStatus(OptaneStatusEnum status, uint progress)
        {
            var oldStatus = _status;
            _status = status;
            Progress = progress;

            // The five statuses of an enable or disable run count as in progress. Any other
            // status, such as Disabled or UserAction, gives false for both flags.
            var isProcessInProgress = status == OptaneStatusEnum.Enabling || status == OptaneStatusEnum.InProgressEnable
                                      || status == OptaneStatusEnum.Finalizing || status == OptaneStatusEnum.Disabling
                                      || status == OptaneStatusEnum.InProgressDisable;
            // Only the two InProgress statuses carry real percentages. Example: InProgressEnable
            // at 40 gives in progress, determinate, 40; Finalizing gives in progress,
            // indeterminate.
            var isProcessIndeterminate = isProcessInProgress && status != OptaneStatusEnum.InProgressEnable
                                         && status != OptaneStatusEnum.InProgressDisable;
            StatusChanged?.Invoke(this, new OptaneStatusChangedEventArgs(oldStatus, status, progress, isProcessInProgress, isProcessIndeterminate));
        }
    }
}
