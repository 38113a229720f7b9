using System;

namespace OptaneUI.Optane.Enabling.ViewModels
{
    /// <summary>
    /// A popup that reports its closing and whether the user accepted.
    /// </summary>
    public interface IPopupWithEventsViewModel
    {
        event EventHandler PopupClose;
        bool DialogResult { get; }
    }
}
