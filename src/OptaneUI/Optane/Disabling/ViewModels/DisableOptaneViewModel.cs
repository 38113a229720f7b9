/*
 * Backs the view shown while Optane is enabled. It turns the model's fast and slow disks,
 * installed memory and volume state into display strings and flags, and exposes commands to
 * disable Optane and open the event viewer. Most properties are computed from Model on every read,
 * and each disk-based one returns empty, null or false when the disk it needs is missing. Only the
 * smart-event warning is re-notified, when the model raises StatusChanged. The smart-event opt-out
 * is read from the registry at construction and written back on every set.
 */
using System;
using System.Linq;
using System.Text;
using Localization.Languages;
using OptaneUI.Optane.Models;
using OptaneUI.Optane.ViewModels;
using Utils;
using Utils.EventArgs;
using Utils.Logging;
using Utils.Registries;
using WpfResources.Utils;
using OptaneModel = OptaneUI.Optane.Models.OptaneModel;

namespace OptaneUI.Optane.Disabling.ViewModels
{
    /// <summary>
    /// DisableOptaneViewModel class.
    /// </summary>
    public class DisableOptaneViewModel : AbstractOptaneViewModel
    {
        /// <summary>
        /// Cached copy of the registry setting, loaded in the constructor and kept in step by the
        /// property setter.
        /// </summary>
        private bool _disableSmartEventNotifications;

        #region Commands

        /// <summary>
        /// Gets the DisableOptaneCommand.
        /// </summary>
        /// <value>
        /// The DisableOptaneCommand.
        /// </value>
        public RelayCommand DisableOptaneCommand { get; }

        #endregion Commands

        #region Public

        /// <summary>
        /// The 'Enabled' textblock string (status area).
        /// </summary>
        /// <value>
        /// The enabled status.
        /// </value>
        public string EnabledStatus => string.Format(Resources.STATUS_ENABLED_INFORMATION,
                                                     Model.SlowDisk?.ModelName ?? Resources.DRIVE_UNKNOWN_NAME_WITH_SYSTEM);

        /// <summary>
        /// Gets a value indicating whether [show configuration].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show configuration]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowConfiguration
        {
            get
            {
                var fastDisk = Model.FastDisk;
                var slowDisk = Model.SlowDisk;

                // Both disks must be present; if either is missing, the configuration is hidden.
                return fastDisk != null && slowDisk != null;
            }
        }

        /// <summary>
        /// Unsable drive capacity from the disks
        /// </summary>
        public string UsableDriveCapacity
        {
            get
            {
                var fastDisk = Model.FastDisk;
                var slowDisk = Model.SlowDisk;
                if (fastDisk == null || slowDisk == null)
                {
                    return null;
                }

                // Sizes are converted to GB and formatted with "0.#": for example, 29.26 shows as
                // 29.3 and 32.0 shows as 32.
                var optaneSize = $"= {OptaneModuleSizeMapping.ConvertDiskSizeToGB(slowDisk.TotalSizeInBytes):0.#} GB";

                //Compose the configuration message
                var configurationMessage = $"{fastDisk} = {OptaneModuleSizeMapping.ConvertDiskSizeToGB(fastDisk.TotalSizeInBytes):0.#} GB";
                // Each disk is written through its own string conversion, followed by its size.
                var driveCapacityMessage = $"{slowDisk} = {OptaneModuleSizeMapping.ConvertDiskSizeToGB(slowDisk.TotalSizeInBytes):0.#} GB";

                // The localized template receives the three pieces in this order: the leading
                // size, the fast-disk line, then the slow-disk line.
                return string.Format(
                    Resources.USABLE_STORAGE_AND_MEMORY_CAPACITIES_CONFIGURATION,
                        optaneSize,
                        configurationMessage,
                        driveCapacityMessage);
            }
        }

        public string OutdatedFirmwareMessage
        {
            get
            {
                return string.Format(Resources.OUTDATED_FIRMWARE_VERSION, Resources.OUTDATED_FIRMWARE_WEBSITE);
            }
        }

        public string FastDiskCapacityDisplay
        {
            get
            {
                if (Model.FastDisk == null)
                {
                    return String.Empty;
                }

                // Empty string rather than null when the disk is absent; otherwise the disk text
                // followed by its SCSI address in brackets.
                return $"{Model.FastDisk} ({Model.FastDisk.ScsiAddress})";
            }
        }

        public string SlowDiskCapacityDisplay
        {
            get
            {
                if (Model.SlowDisk == null)
                {
                    return String.Empty;
                }

                return $"{Model.SlowDisk} ({Model.SlowDisk.ScsiAddress})";
            }
        }

        public string FastDiskFirmwareVersionDisplay
        {
            get
            {
                if (Model.FastDisk == null)
                {
                    return String.Empty;
                }

                // The firmware value is inserted into a localized template, with the same
                // empty-string rule for a missing disk.
                return string.Format(Resources.FIRMWARE_VERSION, Model.FastDisk.Firmware);
            }
        }

        public string SlowDiskFirmwareVersionDisplay
        {
            get
            {
                if (Model.SlowDisk == null)
                {
                    return String.Empty;
                }

                return string.Format(Resources.FIRMWARE_VERSION, Model.SlowDisk.Firmware);
            }
        }

        /// <summary>
        /// A missing disk counts as not needing a firmware update.
        /// </summary>
        public bool DoesFastDiskFirmwareRequiresUpdate => Model.FastDisk?.DoesFirmwareNeedUpdate ?? false;

        public bool DoesSlowDiskFirmwareRequiresUpdate => Model.SlowDisk?.DoesFirmwareNeedUpdate ?? false;

        public string TotalInstalledSystemMemory
        {
            get
            {
                if (Model.FastDisk == null)
                {
                    return String.Empty;
                }

                // The module size is rounded to an expected size, and RAM is converted to whole GB
                // with no decimals. The two are added as numbers before formatting. For example,
                // 16 and 8 give "24GB: 16GB " plus the localized Optane name, then " + 8GB RAM".
                var totalOptaneSizeInGB = OptaneModuleSizeMapping.RoundSizeToExpectedSize(Model.FastDisk.TotalSizeInBytes);

                var installedRAMSizeInGB = (int)DataSizeConverter.Bytes(Model.InstalledPhysicalMemory).ToGBytes(0);
                var totalInstalledSystemMemoryInGB = (totalOptaneSizeInGB + installedRAMSizeInGB).ToString();

                var sb = new StringBuilder();
                sb.Append(totalInstalledSystemMemoryInGB);
                sb.Append("GB: ");
                sb.Append(totalOptaneSizeInGB.ToString());
                sb.Append("GB ");
                sb.Append(Resources.INTEL_OPTANE);
                sb.Append(" + ");
                sb.Append(installedRAMSizeInGB.ToString());
                sb.Append("GB RAM");

                return sb.ToString();
            }
        }

        /// <summary>
        /// Gets the associated smart event warning.
        /// </summary>
        /// <value>
        /// The smart event warning.
        /// </value>
        public string SmartEventWarning
        {
            get
            {
                // Needs Model.OptaneVolume to be set. Concatenated maps to the slow-disk warning
                // and DegradedConcatenated to the fast-disk warning. Any other state yields null,
                // which ShowSmartEventWarning treats as hidden.
                switch (Model.OptaneVolume.ConcatenationType)
                {
                    case StorageCommon.NgsaVolumeConcatStateDomain.Concatenated:
                        return Resources.SMART_EVENT_SLOW_WARNING;
                    case StorageCommon.NgsaVolumeConcatStateDomain.DegradedConcatenated:
                        return Resources.SMART_EVENT_FAST_WARNING;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Determines whether [show smart event warning].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show smart event warning]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowSmartEventWarning => !String.IsNullOrEmpty(SmartEventWarning);

        /// <summary>
        /// Command to open event viewers.
        /// </summary>
        public RelayCommand OpenEventViewerCommand { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether [disable smart event notifications].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [disable smart event notifications]; otherwise, <c>false</c>.
        /// </value>
        public bool DisableSmartEventNotifications
        {
            get { return _disableSmartEventNotifications; }
            set
            {
                #region Update Registry

                // The registry is written before the field changes, so if the write throws, the
                // field and the bound UI keep the old value.
                SmartNotificationsRegistryHelper.SetSmartEventNotificationsDisabled(value);

                #endregion Update Registry

                _disableSmartEventNotifications = value;
                // Notifies even when the new value equals the old one.
                OnPropertyChanged(nameof(DisableSmartEventNotifications));
            }
        }

        #endregion Public

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DisableOptaneViewModel"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        public DisableOptaneViewModel(IOptaneModel model)
            : base(model)
        {
            DisableOptaneCommand = new RelayCommand(DisableOptane);
            OpenEventViewerCommand = new RelayCommand(OpenEventViewer);

            _disableSmartEventNotifications = SmartNotificationsRegistryHelper.GetSmartEventNotificationsDisabled();
            // Model status changes re-notify only the smart-event properties; the disk and memory
            // properties are not refreshed by this event.
            model.StatusChanged += ModelOnStatusChanged;
        }
        #endregion Constructor

        #region Event Management

        /// <summary>
        /// Opens the event viewer.
        /// </summary>
        private void OpenEventViewer()
        {
            EventViewerHelper.OpenEventViewerWithQuery();
        }

        /// <summary>
        /// Handles the OnStatusChanged event of the Model control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="eventArgs">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void ModelOnStatusChanged(object sender, EventArgs eventArgs)
        {
            OnPropertyChanged(nameof(SmartEventWarning));
            OnPropertyChanged(nameof(ShowSmartEventWarning));
        }

        #endregion Event Management

        #region Command Handling

        /// <summary>
        /// Disables the optane.
        /// </summary>
        private async void DisableOptane()
        {
            // Because the method is async void, the command returns at the first await. An
            // exception from DisableOptane surfaces on the synchronization context rather than to
            // the caller.
            await Model.DisableOptane();
        }
        #endregion Command Handling
    }
}
