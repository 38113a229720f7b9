/*
 * Maps the shared model's status to one screen view model and swaps it when the status changes,
 * notifying through OnPropertyChanged so the view follows. A failed check overrides every status
 * and shows the checker screen. Each status event also sets IsClosingBlocked from the event's
 * in-progress flag, even when the status is unchanged.
 */
using Localization.Languages;
using OptaneUI.BaseClasses;
using OptaneUI.Optane.Checker.Enums;
using OptaneUI.Optane.Checker.ViewModels;
using OptaneUI.Optane.Disabling.ViewModels;
using OptaneUI.Optane.Enabling.ViewModels;
using OptaneUI.Optane.Models;
using Utils.Enums;

namespace OptaneUI.Optane.ViewModels
{
    /// <summary>
    /// The Optane tab: shows the screen that the model's status calls for.
    /// </summary>
    public class MainOptaneViewModel : AbstractTabViewModel
    {
        private readonly IOptaneModel _model;
        private AbstractOptaneViewModel _currentViewModel;

        public MainOptaneViewModel()
            : this(OptaneModel.Instance)
        {
        }

        public MainOptaneViewModel(IOptaneModel model)
        {
            _model = model;
            // The first screen comes from the status at construction, since StatusChanged reports
            // only later changes.
            CurrentViewModel = GetScreen(model.Status);
            model.StatusChanged += (sender, e) =>
            {
                IsClosingBlocked = e.IsProcessInProgress;
                // Repeated events with the same status, such as each progress step of
                // InProgressEnable, keep the existing screen instance rather than replacing it.
                if (e.NewStatus != e.OldStatus)
                {
                    CurrentViewModel = GetScreen(e.NewStatus);
                }
            };
        }

        public override string Title => Resources.OPTANE_TAB_TITLE;

        /// <summary>
        /// True while an operation runs: the window may not close then.
        /// </summary>
        public bool IsClosingBlocked { get; private set; }

        public AbstractOptaneViewModel CurrentViewModel
        {
            get => _currentViewModel;
            private set
            {
                _currentViewModel = value;
                OnPropertyChanged();
            }
        }

        private AbstractOptaneViewModel GetScreen(OptaneStatusEnum status)
        {
            // Checked before the status, so a Failed checker shows the checker screen whatever the
            // status is. The check is made only when a screen is chosen.
            if (_model.CheckerModel.Status == CheckStatus.Failed)
            {
                return new CheckerOptaneViewModel(_model);
            }

            switch (status)
            {
                case OptaneStatusEnum.Disabled:
                    return new EnableOptaneContainerViewModel(_model);
                case OptaneStatusEnum.UserAction:
                    return new WarningBeforeEnablingViewModel(_model);
                case OptaneStatusEnum.Initializing:
                    return new ProgressOptaneViewModel(_model, Resources.INITIALIZING_OPERATION, false, 1, 1);
                case OptaneStatusEnum.Enabling:
                    // The bool is true only for the two InProgress statuses, which SetStatus marks
                    // as determinate. The last two numbers count up per operation: 1 to 3 for
                    // enabling and 1 to 2 for disabling.
                    return new ProgressOptaneViewModel(_model, Resources.ENABLE_OPERATION, false, 1, 3);
                case OptaneStatusEnum.InProgressEnable:
                    return new ProgressOptaneViewModel(_model, Resources.ENABLE_OPERATION, true, 2, 3);
                case OptaneStatusEnum.Finalizing:
                    return new ProgressOptaneViewModel(_model, Resources.FINALIZING_OPERATION, false, 3, 3);
                case OptaneStatusEnum.Disabling:
                    return new ProgressOptaneViewModel(_model, Resources.DISABLE_OPERATION, false, 1, 2);
                case OptaneStatusEnum.InProgressDisable:
                    return new ProgressOptaneViewModel(_model, Resources.DISABLE_OPERATION, true, 2, 2);
                case OptaneStatusEnum.Rebuilding:
                    return new ProgressOptaneViewModel(_model, Resources.REBUILD_OPERATION, false, 1, 1);
                case OptaneStatusEnum.RestartRequired:
                    return new CompletedOptaneViewModel(_model, Resources.OPERATION_COMPLETED, Resources.REBOOT_INFORMATION);
                case OptaneStatusEnum.Enabled:
                    return new DisableOptaneViewModel(_model);
                // Every other status, FatalException among them, gets the event screen.
                default:
                    return new OptaneEventViewModel(_model);
            }
        }
    }
}
