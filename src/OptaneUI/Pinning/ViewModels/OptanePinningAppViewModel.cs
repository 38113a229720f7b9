/*
 * View model for the tab that lists pinned applications and lets the user pin and unpin them. The
 * constructor takes the shared pinning API view model, subscribes to its status changes, builds
 * the three commands and loads the list. UpdateApplications is the one refresh path: it runs on
 * creation, on any API status change, when the tab is selected, from the refresh command, and
 * after a pin or unpin. Unpin and refresh work runs through BusyIndicator.RunActionAsync, which
 * also sets BusyMessage. PinException failures are logged and passed to
 * ApiModel.NotifyPinningError.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows.Input;
using Intel.Optane.Pinning;
using Microsoft.Win32;
using OptaneUI.BaseClasses;
using Utils.Logging;
using WpfResources.Utils;
using Resources = Localization.Languages.Resources;

namespace OptaneUI.Pinning.ViewModels
{
    public class OptanePinningAppViewModel : AbstractTabViewModel
    {
        /// <summary>
        /// Each successful refresh replaces this collection with a new instance rather than
        /// clearing it, so bindings learn of the change through the Applications setter.
        /// </summary>
        private ObservableCollection<PinApplicationViewModel> _applications = new ObservableCollection<PinApplicationViewModel>();
        private PinApplicationViewModel _selectedApplication;
        private bool _applicationListEmpty;
        /// <summary>
        /// Starts as the no-apps text. UpdateApplications resets it to this before each load and
        /// switches it to the refresh error text on failure.
        /// </summary>
        private string _applicationListEmptyReason = Resources.PINNING_NO_APPS_PINNED;
        private string _busyMessage;

        public OptanePinningAppViewModel()
        {
            ApiModel = OptanePinningApiViewModel.GetPinningApiViewModel();
            // Every status change triggers a refresh, whether pinning became available or not.
            // UpdateApplications returns at once while pinning is unavailable.
            ApiModel.ApiStatusChanged += isAvailable => UpdateApplications();
            UnpinAppCommand = new RelayCommand(UnpinApplicationAction);
            RefreshAppsCommand = new RelayCommand(UpdateApplications);
            PinApplicationCommand = new RelayCommand(PinApplicationAction);

            // UnpinButtonEnabled depends on IsBusy, so each busy-state change re-raises its
            // notification and the button follows the running action.
            BusyIndicator.StateChanged += newState => OnPropertyChanged("UnpinButtonEnabled");

            // Initialize apps on creation
            UpdateApplications();
        }

        public override string Title => Resources.PINNING_APP_TAB_TITLE;
        public char IconText => '\0';
        public ICommand UnpinAppCommand { get; private set; }
        public ICommand RefreshAppsCommand { get; private set; }
        public ICommand PinApplicationCommand { get; private set; }
        public OptanePinningApiViewModel ApiModel { get; private set; }
        public BusyIndicatorViewModel BusyIndicator { get; private set; } = new BusyIndicatorViewModel();

        public ObservableCollection<PinApplicationViewModel> Applications
        {
            get => _applications;
            private set
            {
                // Equals on collections compares references, so only a new instance raises the
                // notification.
                if (Equals(value, _applications))
                {
                    return;
                }

                _applications = value;
                OnPropertyChanged("Applications");
            }
        }

        public override bool IsSelected
        {
            get => base.IsSelected;
            set
            {
                base.IsSelected = value;
                // Deselecting only updates the base state. Each time the tab becomes selected, the
                // list is reloaded.
                if (value)
                {
                    UpdateApplications();
                }
            }
        }

        public bool ApplicationListEmpty
        {
            get => _applicationListEmpty;
            set
            {
                _applicationListEmpty = value;
                OnPropertyChanged("ApplicationListEmpty");
            }
        }

        public string ApplicationListEmptyReason
        {
            get => _applicationListEmptyReason;
            set
            {
                _applicationListEmptyReason = value;
                OnPropertyChanged("ApplicationListEmptyReason");
            }
        }

        public PinApplicationViewModel SelectedApplication
        {
            get => _selectedApplication;
            set
            {
                if (Equals(value, _selectedApplication))
                {
                    return;
                }

                _selectedApplication = value;
                OnPropertyChanged("SelectedApplication");
                // Also raised here because UnpinButtonEnabled is computed from the selection.
                OnPropertyChanged("UnpinButtonEnabled");
            }
        }

        /// <summary>
        /// True only while a row is selected and no busy action is running.
        /// </summary>
        public bool UnpinButtonEnabled => SelectedApplication != null && !BusyIndicator.IsBusy;

        public string BusyMessage
        {
            get => _busyMessage;
            private set
            {
                if (value == _busyMessage)
                {
                    return;
                }

                _busyMessage = value;
                OnPropertyChanged("BusyMessage");
            }
        }

        public async void UnpinApplicationAction()
        {
            try
            {
                bool ableToUnpin = await BusyIndicator.RunActionAsync(() =>
                {
                    BusyMessage = Resources.PINNING_BUSY_MSG_UNPIN;
                    ApiModel.Api.UnpinApplication(SelectedApplication?.ExePath);
                });

                // If RunActionAsync reports false, the list is not refreshed.
                if (!ableToUnpin)
                {
                    return;
                }

                UpdateApplications();
            }
            catch (PinException ex)
            {
                Log4NetMediator.Logger.Error($"Failed to unpin application {SelectedApplication?.ExePath} ({ex.InternalError})", ex);
                ApiModel.NotifyPinningError(ex.InternalError);
            }
        }

        private async void UpdateApplications()
        {
            // While pinning is unavailable, the list, the empty flag and the reason all keep their
            // previous values.
            if (!ApiModel.IsPinningAvailable)
            {
                return;
            }

            try
            {
                // The list is marked empty before loading. If loading fails, the empty state shows
                // with the error reason while the old collection stays in Applications.
                ApplicationListEmpty = true;
                ApplicationListEmptyReason = Resources.PINNING_NO_APPS_PINNED;

                // Reassigned inside the action. The null check below covers GetPinnedApplications
                // returning null.
                var pinApps = new List<PinApplication>();
                bool ableToGetApps = await BusyIndicator.RunActionAsync(() =>
                {
                    BusyMessage = Resources.PINNING_BUSY_MSG_REFRESH;
                    pinApps = ApiModel.Api.GetPinnedApplications();
                });

                if (!ableToGetApps || pinApps == null)
                {
                    ApplicationListEmptyReason = Resources.PINNING_APP_REFRESH_ERROR;
                    return;
                }

                // For example, three pinned apps give a new collection of three view models and
                // ApplicationListEmpty false. Zero apps give an empty collection, the flag stays
                // true and the reason stays the no-apps text.
                Applications = new ObservableCollection<PinApplicationViewModel>();
                foreach (PinApplication app in pinApps)
                {
                    var vm = new PinApplicationViewModel(app);
                    Applications.Add(vm);
                }

                ApplicationListEmpty = Applications.Count == 0;
                // The old selection belonged to the replaced collection. Clearing it also
                // re-raises UnpinButtonEnabled.
                SelectedApplication = null;
            }
            catch (PinException ex)
            {
                // Like a failed call above, this path leaves ApplicationListEmpty true.
                ApplicationListEmptyReason = Resources.PINNING_APP_REFRESH_ERROR;
                Log4NetMediator.Logger.Error($"Failed to refresh application list ({ex.InternalError})", ex);
                ApiModel.NotifyPinningError(ex.InternalError);
            }
        }

        private void PinApplicationAction()
        {
            // A single-file picker limited to .exe and .lnk files.
            var openFileDialog = new OpenFileDialog
            {
                Multiselect = false,
                Filter = "Applications|*.exe;*.lnk",
                Title = Resources.PINNING_PIN_APP_BUTTON
            };
            if (openFileDialog.ShowDialog() == true)
            {
                try
                {
                    // Pinning runs directly here, not inside the busy indicator. The chosen path
                    // goes through NormalizedPath.ResolveLnk first, since the filter accepts .lnk
                    // shortcuts as well as .exe files.
                    ApiModel.Api.PinApplication(Utils.NormalizedPath.ResolveLnk(openFileDialog.FileName));
                    UpdateApplications();
                    // UpdateApplications is async void and not awaited, so this call starts
                    // without waiting for the list reload to finish.
                    ApiModel.TriggerMigrationIgnoreError();
                }
                catch (PinException ex)
                {
                    // Logged at Warn level, whereas unpin and refresh failures are logged at
                    // Error.
                    Log4NetMediator.Logger.Warn("Failed to pin application", ex);
                    ApiModel.NotifyPinningError(ex.InternalError);
                }
            }
        }
    }
}
