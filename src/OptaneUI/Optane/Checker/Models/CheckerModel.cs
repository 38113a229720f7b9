/*
 * Aggregates several checks into one status: Failed if any check failed, Passed only if all
 * passed, otherwise Unknown. Each check's StatusChanged is forwarded as this model's
 * StatusChanged. A handler is also invoked once as it subscribes, so it can read the current
 * aggregate without waiting for a change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OptaneUI.Optane.Checker.Enums;
using OptaneUI.Optane.Checker.Models.Interfaces;

namespace OptaneUI.Optane.Checker.Models
{
    public class CheckerModel : ICheckerModel
    {
        private EventHandler _statusChanged;

        public IEnumerable<ICheckModel> CheckModels { get; }

        internal CheckerModel(IEnumerable<ICheckModel> checkModels)
        {
            CheckModels = checkModels;

            foreach (var checkModel in CheckModels)
            {
                checkModel.StatusChanged += CheckModelOnStatusChanged;
            }
        }

        public CheckerModel() : this(new List<ICheckModel>
        {
            new PreOsCheckModel(),
            new CpuCheckModel(),
            new OsCheckModel(),
            new PchCheckModel(),
            new AnyDiskPairCheckModel()
        })
        { }

        private void CheckModelOnStatusChanged(object sender, EventArgs eventArgs)
        {
            // The event argument here is null, unlike the EventArgs.Empty passed in the immediate
            // call on subscription.
            _statusChanged?.Invoke(this, null);
        }

        public CheckStatus Status
        {
            get
            {
                if (CheckModels.Any(check => check.Status.Equals(CheckStatus.Failed)))
                {
                    return CheckStatus.Failed;
                }

                // With no checks at all, Any is false and All is true, so an empty collection
                // yields Passed.
                if (CheckModels.All(check => check.Status.Equals(CheckStatus.Passed)))
                {
                    return CheckStatus.Passed;
                }
                
                return CheckStatus.Unknown;
            }
        }

        public event EventHandler StatusChanged
        {
            add
            {
                _statusChanged += value;
                // Only the handler being added is called right away; existing subscribers are not
                // notified.
                value?.Invoke(this, EventArgs.Empty);
            }
            remove
            {
                _statusChanged -= value;
            }
        }
    }
}
