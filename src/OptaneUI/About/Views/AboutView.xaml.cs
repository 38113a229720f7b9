/*
 * Code-behind for the about tab view, which only loads its markup.
 */
using System.Windows;
using OptaneUI.BaseClasses;

namespace OptaneUI.About.Views
{
    public partial class AboutView : AbstractView
    {
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
