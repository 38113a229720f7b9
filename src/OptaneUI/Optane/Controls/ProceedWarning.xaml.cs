/*
 * Code-behind for a warning control that exposes a caption string and a command as dependency
 * properties, so a parent view can bind the text and action it offers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OptaneUI.Optane.Controls
{
    /// <summary>
    /// Interaction logic for ProceedWarning.xaml
    /// </summary>
    public partial class ProceedWarning : UserControl
    {
        /// <summary>
        /// Both properties default to null and keep that value until a parent sets or binds them.
        /// </summary>
        public static readonly DependencyProperty ButtonCaptionProperty = DependencyProperty.Register(
            nameof(ButtonCaption), typeof (string), typeof (ProceedWarning), new PropertyMetadata(null));

        public static readonly DependencyProperty ButtonCommandProperty = DependencyProperty.Register(
            nameof(ButtonCommand), typeof (ICommand), typeof (ProceedWarning), new PropertyMetadata(null));

        public string ButtonCaption
        {
            get { return (string) GetValue(ButtonCaptionProperty); }
            set { SetValue(ButtonCaptionProperty, value); }
        }

        public ICommand ButtonCommand
        {
            get { return (ICommand) GetValue(ButtonCommandProperty); }
            set { SetValue(ButtonCommandProperty, value); }
        }

        /// <summary>
        /// Only loads the XAML; all behaviour comes through the two bound properties.
        /// </summary>
        public ProceedWarning()
        {
            InitializeComponent();
        }
    }
}
