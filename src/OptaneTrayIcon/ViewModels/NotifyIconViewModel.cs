using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Localization.Languages;
using Utils;
using Utils.Enums;
using Utils.EventArgs;
using WpfResources.Controls;
using WpfResources.Utils;
using OptaneModel = OptaneUI.Optane.Models.OptaneModel;

namespace OptaneTrayIcon.ViewModels
{
    /// <summary>
    /// ViewModel for Tray icon
    /// </summary>
    public class NotifyIconViewModel : NotifyPropertyChanged
    {
        #region Private properties

        private ICommand _startOptaneUiCommand;
        private ICommand _exitOptaneUiCommand;
        private double _processProgress;
        private bool _isProcessInProgress;
        private bool _isProcessIndeterminate;

        private bool _canBeClosed;

        private readonly OptaneUI.Optane.Models.IOptaneModel _optaneModel;
        private string _trayIconToolTipText = "Getting information.";

        #endregion

        #region Constructor

        /// <summary>
        /// View Model for handling logic in tray icon
        /// </summary>
        public NotifyIconViewModel()
            : this(OptaneModel.Instance)
        {
        }

        /// <summary>
        /// View Model for handling logic in tray icon
        /// </summary>
        internal NotifyIconViewModel(OptaneUI.Optane.Models.IOptaneModel optaneModel)
        {
            // Subscribes to the model for the lifetime of the model; this view model never
            // unsubscribes.
            optaneModel.StatusChanged += OptaneModel_StatusChanged;
            _optaneModel = optaneModel;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Command to start OptaneUI from context menu
        /// </summary>
        public ICommand StartOptaneUiCommand =>
            _startOptaneUiCommand ?? (_startOptaneUiCommand = new RelayCommand(StartOptaneUi));

        /// <summary>
        /// Command to exit OptaneUI from context menu
        /// </summary>
        public ICommand ExitOptaneUiCommand =>
            _exitOptaneUiCommand ?? (_exitOptaneUiCommand = new RelayCommand(ExitOptaneUi));
        #endregion

        #region Command methods

        /// <summary>
        /// Method to close OptaneUI application
        /// </summary>
        private static void ExitOptaneUi(object obj)
        {
            // Always shuts the whole app down, whatever CanBeClosed says; that property is only
            // exposed for bindings.
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Method to bring app to top, if still alive
        /// </summary>
        private static void StartOptaneUi(object obj)
        {
            // Does nothing before a main window exists, for example during startup.
            if (Application.Current.MainWindow == null)
            {
                //we can start new app instance, but senseless
                return;
            }

            //if main window isn't null - just show it 
            (Application.Current.MainWindow as DraggableNotClosableWindow)?.ShowOnTop();
        }

        #endregion

        #region Handlers

        /// <summary>
        /// React to optane status changed on model to inform user about process progress.
        /// Invokes when large operation occurring on background or
        /// optane state changed
        /// </summary>
        private void OptaneModel_StatusChanged(object sender, OptaneStatusChangedEventArgs e)
        {
            TrayIconToolTipText = GetOptaneMessage(e.NewStatus);
            ProcessProgress = e.Progress;
            IsProcessInProgress = e.IsProcessInProgress;
            IsProcessIndeterminate = e.IsProcessIndeterminate;

            // Runs after the tooltip and progress values are set, so bindings already show the new
            // status when closability changes.
            CheckIfCanBeClosed(e);
        }

        private void CheckIfCanBeClosed(OptaneStatusChangedEventArgs e)
        {
            // Stable end states allow closing; transitional states, fatal errors and any status
            // not listed block it.
            switch (e.NewStatus)
            {
                case OptaneStatusEnum.Disabled:
                case OptaneStatusEnum.UserAction:
                case OptaneStatusEnum.Enabled:
                case OptaneStatusEnum.DriverUpdateRequired:
                case OptaneStatusEnum.SystemException:
                case OptaneStatusEnum.NotSupported:
                case OptaneStatusEnum.RestartRequired:
                    CanBeClosed = true;
                    return;
                case OptaneStatusEnum.Initializing:
                case OptaneStatusEnum.Enabling:
                case OptaneStatusEnum.InProgressEnable:
                case OptaneStatusEnum.Disabling:
                case OptaneStatusEnum.InProgressDisable:
                case OptaneStatusEnum.FatalException:
                case OptaneStatusEnum.Finalizing:
                    CanBeClosed = false;
                    return;
                // Rebuilding and any future status land here and block closing.
                default:
                    CanBeClosed = false;
                    return;
            }
        }

        private string GetOptaneMessage(OptaneStatusEnum newStatus)
        {
            switch (newStatus)
            {
                case OptaneStatusEnum.RestartRequired:
                    return Resources.RESTART_REQUIRED_MESSAGE;
                case OptaneStatusEnum.InProgressDisable:
                    return Resources.OPTANE_MESSAGE_DISABLING_COMPLETED;
                case OptaneStatusEnum.Disabled:
                case OptaneStatusEnum.UserAction:
                    return Resources.STATUS_DISABLED_INFORMATION;
                case OptaneStatusEnum.InProgressEnable:
                    return Resources.OPTANE_MESSAGE_ENABLING_COMPLETED;
                case OptaneStatusEnum.Enabled:
                    // Falls back to a generic drive name when the system disk is not yet known.
                    return string.Format(Resources.STATUS_ENABLED_INFORMATION,
                                         (_optaneModel.SlowDisk != null
                                              ? _optaneModel.SlowDisk.ModelName
                                              : Resources.DRIVE_UNKNOWN_NAME_WITH_SYSTEM));
                case OptaneStatusEnum.Initializing:
                    return Resources.INITIALIZING_OPERATION;
                case OptaneStatusEnum.Enabling:
                    return Resources.ENABLE_OPERATION;
                case OptaneStatusEnum.Disabling:
                    return Resources.DISABLE_OPERATION;
                case OptaneStatusEnum.Finalizing:
                    return Resources.FINALIZING_OPERATION;
                case OptaneStatusEnum.Rebuilding:
                    return Resources.REBUILD_OPERATION;
                case OptaneStatusEnum.FatalException:
                case OptaneStatusEnum.SystemException:
                    return Resources.OPTANE_MESSAGE_FATAL_ERROR;
                case OptaneStatusEnum.DriverUpdateRequired:
                    return Resources.DRIVER_UPDATE_REQUIRED_MESSAGE;
                case OptaneStatusEnum.NotSupported:
                    return Resources.CHECKER_HEADER;
            }
            // Any status without a message throws from inside the StatusChanged handler.
            throw new ArgumentOutOfRangeException();
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Go true, if closing application is valid
        /// </summary>
        public bool CanBeClosed
        {
            get => _canBeClosed;
            set
            {
                // Raises a change only when the value differs; ProcessProgress,
                // IsProcessInProgress and the tooltip raise a change on every set.
                if (_canBeClosed == value) return;
                _canBeClosed = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// progress of current event, Probably needed for basic details press
        /// </summary>
        public double ProcessProgress
        {
            get => _processProgress;
            set
            {
                _processProgress = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Flags if on background we have operation and we should inform user about this
        /// </summary>
        public bool IsProcessInProgress
        {
            get => _isProcessInProgress;
            set
            {
                _isProcessInProgress = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Text in popups to show to user, initial value, because events can be faster than load
        /// </summary>
        public string TrayIconToolTipText
        {
            get => _trayIconToolTipText;
            set
            {
                _trayIconToolTipText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Show user, that we don't know how long operation will take
        /// </summary>
        public bool IsProcessIndeterminate
        {
            get => _isProcessIndeterminate;
            set
            {
                if (value == _isProcessIndeterminate) return;
                _isProcessIndeterminate = value;
                OnPropertyChanged();
            }
        }

        public string ExitOptaneUiText => Resources.EXIT;

        public object OpenOptaneMemoryUIText => Resources.OPEN_OPTANE_UI;
        #endregion
    }
}
