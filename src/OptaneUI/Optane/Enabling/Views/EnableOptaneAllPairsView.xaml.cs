/*
 * Code-behind for the view covering both valid and invalid pairs; constructing it only loads its
 * XAML through InitializeComponent.
 */
using OptaneUI.BaseClasses;
using System.Windows.Controls;

namespace OptaneUI.Optane.Enabling.Views
{
    /// <summary>
    /// Interaction logic for EnableOptaneAllPairsView.xaml
    /// </summary>
    public partial class EnableOptaneAllPairsView : AbstractView
    {
        public EnableOptaneAllPairsView()
        {
            InitializeComponent();
        }
    }
}
