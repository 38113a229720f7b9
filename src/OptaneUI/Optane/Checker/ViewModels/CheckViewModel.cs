/*
 * Wraps one check model for display. It copies the check's suggestion and failure message once and
 * mirrors its status through property-change notifications.
 */
using System;
using OptaneUI.Optane.Checker.Enums;
using OptaneUI.Optane.Checker.Models.Interfaces;
using Utils;

namespace OptaneUI.Optane.Checker.ViewModels
{
    public class CheckViewModel : NotifyPropertyChanged
    {
        private readonly ICheckModel _checkModel;
        private CheckStatus _status;

        public CheckViewModel(ICheckModel checkModel)
        {
            _checkModel = checkModel;

            Suggestion = _checkModel.Suggestion;
            // Only null hides the suggestion; an empty string still counts as available.
            IsSuggestionAvailable = Suggestion != null;
            Message = _checkModel.FailedMessage;
            Status = _checkModel.Status;

            _checkModel.StatusChanged += CheckModelOnStatusChanged;
        }

        private void CheckModelOnStatusChanged(object sender, EventArgs eventArgs)
        {
            Status = _checkModel.Status;
        }

        public bool IsSuggestionAvailable { get; }

        public bool IsCheckVisible => Status == CheckStatus.Failed;

        public string Message { get; }

        public string Suggestion { get; }

        public CheckStatus Status
        {
            get { return _status; }
            private set
            {
                // Unlike the model, this notifies even when the value is unchanged. IsCheckVisible
                // is derived from Status, so it is notified alongside.
                _status = value;
                OnPropertyChanged(nameof(Status));
                OnPropertyChanged(nameof(IsCheckVisible));
            }
        }
    }
}
