/*
 * Code-behind whose constructor only builds the XAML-defined content of this AbstractView-derived
 * view, adding no behaviour.
 */
using OptaneUI.BaseClasses;

namespace OptaneUI.Optane.Views
{
    /// <summary>
    /// Interaction logic for OperationCompletedOptaneView.xaml
    /// </summary>
    public partial class OperationCompletedOptaneView : AbstractView
    {
        public OperationCompletedOptaneView()
        {
            InitializeComponent();
        }
    }
}
