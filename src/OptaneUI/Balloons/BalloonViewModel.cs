/*
 * Supplies the bindable data for one balloon: the header, message and flags set by the notifier,
 * the product name as title, and a reboot command that calls the model's Reboot.
 */
using System.Windows.Input;
using Utils;
using WpfResources.Utils;

namespace OptaneUI.Balloons
{
    public class BalloonViewModel : NotifyPropertyChanged
    {
        public string Header { get; set; }

        public string Message { get; set; }
        
        public bool IsRestartButtonVisible { get; set; }

        public bool IsErrorIconVisible { get; set; }

        public ICommand CloseBalloonCommand { get; set; }

        public string Title => AssemblyHelper.Instance.AssemblyProduct;

        public ICommand RebootCommand { get; } = new RelayCommand(() => Optane.Models.OptaneModel.Instance.Reboot());
    }
}
