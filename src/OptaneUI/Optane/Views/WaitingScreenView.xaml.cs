using OptaneUI.BaseClasses;
using System.Windows;
using System.Windows.Controls;
using log4net.Plugin;
using Utils.Logging;

namespace OptaneUI.Optane.Views
{
    /// <summary>
    /// WaitingScreenView.xaml 的交互逻辑
    /// </summary>
    public partial class WaitingScreenView : AbstractView
    {
        /// <summary>
        /// Waiting screen; layout is entirely in XAML.
        /// </summary>
        public WaitingScreenView()
        {
             InitializeComponent(); 
        }
    }
}
