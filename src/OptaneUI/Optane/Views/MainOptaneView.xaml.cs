/*
 * Code-behind for an AbstractView-derived view; the constructor only builds its XAML-defined
 * content.
 */
using System.Windows;
using System.Windows.Controls;
using OptaneUI.BaseClasses;

namespace OptaneUI.Optane.Views
{
    /// <summary>
    /// MainOptaneView.xaml 的交互逻辑
    /// </summary>
    public partial class MainOptaneView : AbstractView
    {
        public MainOptaneView()
        {
            InitializeComponent();
        }
    }
}
