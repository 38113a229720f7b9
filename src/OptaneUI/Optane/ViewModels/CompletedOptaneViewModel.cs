/*
 * Shows a completion header and message, both fixed at construction, and exposes a command that
 * asks the shared model to reboot.
 */
using OptaneUI.Optane.Models;
using WpfResources.Utils;

namespace OptaneUI.Optane.ViewModels
{
    public class CompletedOptaneViewModel : AbstractOptaneViewModel
    {
        public RelayCommand RebootCommand { get; }
        public string CompletedHeader { get; }
        public string CompletedMessage { get; }

        public CompletedOptaneViewModel(IOptaneModel model, string completedHeader, string completedMessage) : base(model)
        {
            this.RebootCommand = new RelayCommand(this.Reboot);

            this.CompletedHeader = completedHeader;
            this.CompletedMessage = completedMessage;
        }

        /// <summary>
        /// Only forwards to the model; this view model keeps no reboot state of its own.
        /// </summary>
        private void Reboot()
        {
            Model.Reboot();
        }
    }
}
