/*
 * Code-behind for the pinning main view: a double-click on the item list passes the selected
 * PinItemViewModel to EnterFolder when the DataContext is an OptanePinningFileViewModel, and
 * otherwise does nothing.
 */
using System.Windows.Controls;
using OptaneUI.BaseClasses;
using OptaneUI.Pinning.ViewModels;

namespace OptaneUI.Pinning.Views
{
    public partial class OptanePinningMainView : AbstractView
    {
        public OptanePinningMainView() => InitializeComponent();

        /// <summary>
        /// A double-click on a folder opens it.
        /// </summary>
        private void ItemsList_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            (DataContext as OptanePinningFileViewModel)?.EnterFolder(ItemsList.SelectedItem as PinItemViewModel);
        }
    }
}
