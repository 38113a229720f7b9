using System.Windows.Controls;
using OptaneUI.BaseClasses;
using OptaneUI.Pinning.ViewModels;

namespace OptaneUI.Pinning.Views
{
    public partial class OptanePinningMainView : AbstractView
    {
        /// <summary>
        /// Code-behind only loads the markup; behaviour lives in the view model bound to it.
        /// </summary>
        public OptanePinningMainView() => InitializeComponent();
    }
}
