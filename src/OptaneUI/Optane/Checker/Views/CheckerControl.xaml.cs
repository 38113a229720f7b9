/*
 * Code-behind that exposes a Checks collection of check view models as a dependency property, so
 * the list can be bound from outside.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using OptaneUI.Optane.Checker.ViewModels;

namespace OptaneUI.Optane.Checker.Views
{
    /// <summary>
    /// Interaction logic for CheckerControl.xaml
    /// </summary>
    public partial class CheckerControl
    {
        /// <summary>
        /// The default collection is created once in the metadata, so every CheckerControl without
        /// its own value shares that same instance.
        /// </summary>
        public static readonly DependencyProperty ChecksProperty = DependencyProperty.Register(
            nameof(Checks),
            typeof(ObservableCollection<CheckViewModel>),
            typeof(CheckerControl),
            new PropertyMetadata(new ObservableCollection<CheckViewModel>())
        );

        public ObservableCollection<CheckViewModel> Checks
        {
            get { return (ObservableCollection<CheckViewModel>)GetValue(ChecksProperty); }
            set { SetValue(ChecksProperty, value); }
        }

        public CheckerControl()
        {
            InitializeComponent();
        }
    }
}
