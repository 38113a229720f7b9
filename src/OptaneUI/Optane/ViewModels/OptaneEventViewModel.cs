/*
 * Backs an error display with two commands: one deletes the stored Optane event entries from the
 * registry and resets the model's status, and the other opens the event viewer with a query.
 */
using System.Windows.Input;
using OptaneUI.Optane.Models;
using Utils;
using Utils.Registries;
using WpfResources.Utils;

namespace OptaneUI.Optane.ViewModels
{
    public class OptaneEventViewModel : AbstractOptaneViewModel
    {
        public OptaneEventViewModel(IOptaneModel model) : base(model)
        {
            this.CloseErrorCommand = new RelayCommand(this.CloseError);
            this.OpenEventViewerCommand = new RelayCommand(EventViewerHelper.OpenEventViewerWithQuery);
        }

        private void CloseError()
        {
            OptaneEventRegistryHelper.DeleteOptaneEventsRegistries();
            // Once the error is dismissed, status is taken from the volume: its computed enabled
            // status if Optane is enabled, otherwise Disabled.
            Model.Status = Model.OptaneVolume.IsOptaneEnabled
                ? Model.OptaneVolume.GetCorrectEnabledStatus()
                : Utils.Enums.OptaneStatusEnum.Disabled;
        }

        public ICommand CloseErrorCommand { get; private set; }
        public ICommand OpenEventViewerCommand { get; private set; }
    }
}
