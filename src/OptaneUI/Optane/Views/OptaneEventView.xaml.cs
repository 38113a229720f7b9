/*
 * Code-behind whose constructor only builds the XAML-defined content of this AbstractView-derived
 * view, adding no behaviour.
 */
using System.Windows;
using System.Windows.Controls;

using OptaneUI.BaseClasses;

namespace OptaneUI.Optane.Views
{
    /// <summary>
    /// Interaction logic for OptaneEventView.xaml
    /// </summary>
    public partial class OptaneEventView : AbstractView
    {
        public OptaneEventView()
        {
            InitializeComponent();
        }
    }
}
