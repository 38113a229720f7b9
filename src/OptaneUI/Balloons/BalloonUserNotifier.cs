/*
 * Shows a tray balloon when the Optane model reports a status change, choosing header, message,
 * restart button and error icon from the new status. The constructor subscribes to the model's
 * StatusChanged event. The handler builds a BalloonViewModel and posts the display to the WPF
 * dispatcher, which replaces any earlier icon. A left click on the balloon closes it and raises
 * UserClicked.
 */
using System;
using System.Windows.Controls.Primitives;
using Hardcodet.Wpf.TaskbarNotification;
using Localization.Languages;
using OptaneUI.Optane.Models;
using Utils.EventArgs;

namespace OptaneUI.Balloons
{
    public class BalloonUserNotifier
    {
        /// <summary>
        /// Holds the icon of the balloon currently shown, or null; each new balloon gets a fresh
        /// icon, and CloseBalloon disposes and clears it.
        /// </summary>
        private TaskbarIcon _icon;

        public event EventHandler UserClicked;

        /// <summary>
        /// No balloon is shown while this is false.
        /// </summary>
        public bool ShowNotifications { get; set; }

        public BalloonUserNotifier()
        {
            // Each instance subscribes when it is built, so balloons appear as soon as
            // ShowNotifications is set to true.
            OptaneModel.Instance.StatusChanged += StatusChanged;
        }

        private void OnMouseClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            CloseBalloon();
            UserClicked?.Invoke(this, EventArgs.Empty);
        }

        private void StatusChanged(object sender, OptaneStatusChangedEventArgs e)
        {
            // The flag is read when each event arrives; events raised while it is false are
            // dropped, not queued for later.
            if (!ShowNotifications)
            {
                return;
            }

            WpfResources.Utils.RelayCommand closeBalloonCommand = new WpfResources.Utils.RelayCommand(CloseBalloon);
            BalloonViewModel viewModel;

            switch (e.NewStatus)
            {
                case Utils.Enums.OptaneStatusEnum.SlotMoved:
                    // For the two completion statuses, a repeated report of the same status shows
                    // nothing. The error statuses below have no such check and show on every
                    // report.
                    if (e.NewStatus.Equals(e.OldStatus))
                    {
                        return;
                    }

                    viewModel = new BalloonViewModel
                    {
                        CloseBalloonCommand = closeBalloonCommand,
                        Header = Resources.OPERATION_COMPLETED,
                        Message = Resources.REBOOT_INFORMATION,
                        IsRestartButtonVisible = true,
                        IsErrorIconVisible = false
                    };
                    break;
                case Utils.Enums.OptaneStatusEnum.RestartRequired:
                    if (e.NewStatus.Equals(e.OldStatus))
                    {
                        return;
                    }

                    viewModel = new BalloonViewModel
                    {
                        CloseBalloonCommand = closeBalloonCommand,
                        Header = Resources.OPERATION_COMPLETED,
                        Message = Resources.REBOOT_INFORMATION,
                        IsRestartButtonVisible = true,
                        IsErrorIconVisible = false
                    };
	                break;
                case Utils.Enums.OptaneStatusEnum.FatalException:
	                viewModel = new BalloonViewModel
	                {
		                CloseBalloonCommand = closeBalloonCommand,
		                Header = Resources.OPTANE_MESSAGE_FATAL_ERROR,
		                Message = Resources.CLICK_FOR_DETAILS,
		                IsRestartButtonVisible = false,
		                IsErrorIconVisible = true
	                };
					break;
				case Utils.Enums.OptaneStatusEnum.SystemException:
		            viewModel = new BalloonViewModel
		            {
			            CloseBalloonCommand = closeBalloonCommand,
			            Header = Resources.UNKNOWN_ERROR_HEADER,
			            Message = Resources.CLICK_FOR_DETAILS,
			            IsRestartButtonVisible = false,
			            IsErrorIconVisible = true
		            };
		            break;
				// Any other status shows no balloon.
				default:
                    return;
            }

			// Creating the TaskbarIcon and control is posted to the WPF dispatcher, and the lambda
			// captures the chosen viewModel.
			System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Disposing the previous icon first keeps at most one balloon on screen.
                CloseBalloon();
                _icon = new TaskbarIcon();
                var viewBalloon = new BalloonControl { DataContext = viewModel };
                viewBalloon.MouseLeftButtonUp += OnMouseClick;

                _icon?.ShowCustomBalloon(viewBalloon, PopupAnimation.Fade, null);
            }));
        }

        /// <summary>
        /// Does nothing when _icon is already null, so it may be called repeatedly or before any
        /// balloon exists.
        /// </summary>
        private void CloseBalloon()
        {
            _icon?.CloseBalloon();
            _icon?.Dispose();
            _icon = null;
        }
    }
}
