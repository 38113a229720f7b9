/*
 * Code-behind for the invalid-pairs view; its constructor builds the XAML-defined element tree
 * through InitializeComponent and adds no other logic.
 */
using OptaneUI.BaseClasses;
using System.Windows.Controls;

namespace OptaneUI.Optane.Enabling.Views
{
    /// <summary>
    /// Interaction logic for EnableOptaneInvalidPairsView.xaml
    /// </summary>
    public partial class EnableOptaneInvalidPairsView : AbstractView
    {
        public EnableOptaneInvalidPairsView()
        {
            InitializeComponent();
        }
    }
}
