using System.Windows.Controls;
using System.Windows.Input;

namespace OptaneUI.Balloons
{
    /// <summary>
    /// Interaction logic for BalloonControl.xaml
    /// </summary>
    public partial class BalloonControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the BalloonControl component.
        /// </summary>
        public BalloonControl()
        {
            // Loads the XAML that routes ApplicationCommands.Close to CloseExecuted, which does
            // nothing unless DataContext is a BalloonViewModel with a close command.
            InitializeComponent();
        }

        /// <summary>
        /// Handles the executing of the Close command.
        /// </summary>
        /// <param name="sender">The CommandBinding that sent the command.</param>
        /// <param name="e">Event data for the executed command.</param>
        private void CloseExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            (DataContext as BalloonViewModel)?.CloseBalloonCommand?.Execute(null);
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The template is applied first so its buttons exist. Forcing a requery then makes
            // them re-check CanExecute now, rather than after the next input event.
            base.OnApplyTemplate();
            //do not remove this. this fixes the close button issue when using commands.
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
