/*
 * Reports whether at least one valid disk pair exists as a check status that starts as Unknown and
 * becomes Passed or Failed. The constructor only subscribes to the middleware's initialization
 * event. When that event fires, the model subscribes to the system's disk collection. After that,
 * every change to the disks re-evaluates the pairs held by the OptaneModel singleton. Status
 * raises StatusChanged only when its value actually changes, so listeners see transitions rather
 * than every disk event.
 */
using StorageCommon;
using StorageManager;
using StorageModel;
using System;
using System.Collections.Specialized;
using System.Linq;
using OptaneUI.Optane.Checker.Enums;
using OptaneUI.Optane.Checker.Models.Interfaces;
using OptaneUI.Optane.Models;
using Localization.Languages;
using Utils.Logging;

namespace OptaneUI.Optane.Checker.Models
{
    public class AnyDiskPairCheckModel : ICheckModel
    {
        public event EventHandler StatusChanged;

        private CheckStatus _status = CheckStatus.Unknown;

        /// <summary>
        /// Get the failed message from localization
        /// </summary>
        public string FailedMessage { get; } =
            Resources.NO_DISK_PAIR_CHECK_MESSAGE;

        /// <summary>
        /// Get the suggestion message from localization
        /// </summary>
        public string Suggestion { get; } =
            string.Format(Resources.NO_DISK_PAIR_CHECK_SUGGESTION, Resources.INTEL_OPTANE_MEMORY_PAGE);

        private readonly ISystemDataManager _systemDataManager;

        /// <summary>
        /// The internal form lets other managers be supplied, while the parameterless constructor
        /// wires the singleton instances.
        /// </summary>
        internal AnyDiskPairCheckModel(IMiddlewareManager middlewareManager, ISystemDataManager systemDataManager)
        {
            _systemDataManager = systemDataManager;
            Status = CheckStatus.Unknown;

            // Until MiddlewareInitialized fires, no disk events are observed and Status stays
            // Unknown.
            middlewareManager.MiddlewareInitialized += InstanceOnMiddlewareInitialized;
        }

        public AnyDiskPairCheckModel()
            : this(MiddlewareManager.Instance, SystemDataManager.Instance)
        { }

        private void InstanceOnMiddlewareInitialized(object sender, EventArgs e)
        {
            _systemDataManager.SystemData.Disks.CollectionChanged += DiskCollectionChanged;
        }

        private void DiskCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The result comes from OptaneModel.Instance.DiskPairs, not from the event arguments,
            // so each add, remove or reset recomputes it from current state.
            Status = OptaneModel.Instance.DiskPairs.Any(dp => dp.IsValid) ? CheckStatus.Passed : CheckStatus.Failed;
        }

        /// <summary>
        /// The check status can be obtained from this property
        /// </summary>
        public CheckStatus Status
        {
            get { return _status; }
            private set
            {
                if (_status == value)
                {
                    return;
                }

                _status = value;
                StatusChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
