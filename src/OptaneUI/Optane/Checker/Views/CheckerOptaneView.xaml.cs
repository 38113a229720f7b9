/*
 * Code-behind for the checker view; it does nothing beyond loading its XAML through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using Utils.Logging;
using Localization.Languages;
using OptaneUI.BaseClasses;

namespace OptaneUI.Optane.Checker.Views
{
    /// <summary>
    /// Interaction logic for CheckerOptaneView.xaml
    /// </summary>
    public partial class CheckerOptaneView
    {
        public CheckerOptaneView()
        {
            InitializeComponent();
        }
    }
}
