using System;
using System.Threading.Tasks;
using Utils;

namespace OptaneUI.Pinning.ViewModels
{
    /// <summary>
    /// Runs one action at a time in the background and tells whether one is running.
    /// </summary>
    public class BusyIndicatorViewModel : NotifyPropertyChanged
    {
        private bool _isBusy;

        public event Action<bool> StateChanged;

        public bool IsBusy
        {
            get => _isBusy;
            private set
            {
                _isBusy = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsAvailable));
                StateChanged?.Invoke(value);
            }
        }

        public bool IsAvailable => !IsBusy;

        /// <summary>
        /// False when another action still runs; the action's exceptions reach the caller.
        /// </summary>
        public async Task<bool> RunActionAsync(Action action)
        {
            if (IsBusy)
            {
                return false;
            }

            IsBusy = true;
            try
            {
                await Task.Run(action);
                return true;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
