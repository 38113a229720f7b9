/*
 * Base for checks that pass when the first Optane status entry carries a support flag chosen by
 * the derived class. After the middleware reports initialization, every change to the
 * OptanesStatus collection re-reads its first entry. A present flag gives Passed, an absent flag
 * gives Failed, and an empty collection gives Unknown. StatusChanged fires only when the value
 * actually changes.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using OptaneUI.Optane.Checker.Enums;
using OptaneUI.Optane.Checker.Models.Interfaces;
using Utils.Enums;
using Utils.Logging;
using StorageModel;
using OptaneUI.Optane.Models;

namespace OptaneUI.Optane.Checker.Models
{
    public abstract class SupportFlagCheckModel : ICheckModel
    {
        public abstract string FailedMessage { get; }
        public abstract string Suggestion { get; }
        /// <summary>
        /// Tested with HasFlag, so a flag made of several bits passes only if every one of those
        /// bits is set.
        /// </summary>
        protected abstract OptaneSupportFlag CheckerOptaneSupportFlag { get; }

        private readonly ISystemDataManager _systemDataManager;
        private CheckStatus _status = CheckStatus.Unknown;

        protected SupportFlagCheckModel(StorageManager.IMiddlewareManager middlewareManager, ISystemDataManager systemDataManager)
        {
            _systemDataManager = systemDataManager;

            middlewareManager.MiddlewareInitialized += InstanceOnMiddlewareInitialized;
        }

        private void InstanceOnMiddlewareInitialized(object sender, EventArgs eventArgs)
        {
            _systemDataManager.SystemData.OptanesStatus.CollectionChanged += OptanesStatus_CollectionChanged;
        }

        private void OptanesStatus_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only the first entry is consulted, whatever the change; for example, clearing the
            // collection gives null and therefore Unknown.
            var optaneStatus = _systemDataManager.SystemData.OptanesStatus.FirstOrDefault();

            if(optaneStatus != null)
                Status = optaneStatus.OptaneSupport.HasFlag(CheckerOptaneSupportFlag)
                         ? CheckStatus.Passed : CheckStatus.Failed;
            else
                Status = CheckStatus.Unknown;
        }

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
                OnStatusChanged();
            }
        }

        public event EventHandler StatusChanged;

        private void OnStatusChanged()
        {
            StatusChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
