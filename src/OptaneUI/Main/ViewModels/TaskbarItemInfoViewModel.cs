/*
 * Turns the global Optane model's status events into taskbar progress for binding. Each event sets
 * a progress fraction from 0 to 1 and picks one progress state. Both properties raise change
 * notifications for the bindings.
 */
using System.Windows.Shell;
using Utils;
using Utils.EventArgs;
using Utils.Enums;
using OptaneUI.Optane.Models;


namespace OptaneUI.Main.ViewModels
{
    public class TaskbarItemInfoViewModel : NotifyPropertyChanged
    {
        public TaskbarItemInfoViewModel()
        {
            OptaneModel.Instance.StatusChanged += OnStatusChanged;
        }

        /// <summary>
        /// The checks run in priority order. A fatal exception shows Error even while a process is
        /// running. Otherwise, no running process clears the bar, and a running process shows as
        /// either Indeterminate or Normal.
        /// </summary>
        private void OnStatusChanged(object sender, OptaneStatusChangedEventArgs args)
        {
            // The event's progress is a percentage, so dividing by 100.0 maps 45 to 0.45, the
            // fraction that taskbar progress uses.
            Progress = args.Progress / 100.0;

            if (args.NewStatus == OptaneStatusEnum.FatalException)
            {
                ProgressState = TaskbarItemProgressState.Error;
            }
            else if (!args.IsProcessInProgress)
            {
                ProgressState = TaskbarItemProgressState.None;
            }
            else if (args.IsProcessIndeterminate)
            {
                ProgressState = TaskbarItemProgressState.Indeterminate;
            }
            else
            {
                ProgressState = TaskbarItemProgressState.Normal;
            }
        }

        private double _progress;
        public double Progress
        {
            get => _progress;
            set
            {
                _progress = value;
                OnPropertyChanged(nameof(Progress));
            }
        }

        private TaskbarItemProgressState _progressState;
        public TaskbarItemProgressState ProgressState
        {
            get => _progressState;
            set
            {
                if (value == _progressState)
                {
                    return;
                }

                _progressState = value;
                OnPropertyChanged(nameof(ProgressState));
            }
        }
    }
}
