/*
 * Turns the two buttons of the first-use popup into a stored choice and one close notice. Both
 * commands go through Close, which records the choice before raising PopupClose, so handlers read
 * DialogResult already set.
 */
using System;
using System.Windows.Input;
using Localization.Languages;
using WpfResources.Utils;

namespace OptaneUI.Optane.Enabling.ViewModels
{
    /// <summary>
    /// The first-use offer: go on to enable Optane, or keep the program in the tray.
    /// </summary>
    public class PopupWithEventsViewModel : IPopupWithEventsViewModel
    {
        public PopupWithEventsViewModel()
        {
            EnableCommand = new RelayCommand(() => Close(true));
            LaterCommand = new RelayCommand(() => Close(false));
        }

        public event EventHandler PopupClose;

        /// <summary>
        /// False until Enable is chosen; Later also leaves it false.
        /// </summary>
        public bool DialogResult { get; private set; }

        public string Message => Resources.FIRST_USE_MESSAGE;

        public ICommand EnableCommand { get; }

        public ICommand LaterCommand { get; }

        private void Close(bool dialogResult)
        {
            DialogResult = dialogResult;
            PopupClose?.Invoke(this, EventArgs.Empty);
        }
    }
}
