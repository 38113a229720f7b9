/*
 * Main application window whose closing depends on the main view model. If the Optane view model
 * reports closing as blocked, closing the window is cancelled and the close command minimizes
 * instead. Otherwise, both the window close and the close command shut down the whole application.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using OptaneUI.Main.ViewModels;
using WpfResources.Controls;

namespace OptaneUI.Main.Views
{
    public sealed partial class MainWindow : DraggableWindow
    {
        public MainWindow()
            : base(new DispatcherSynchronizationContext(Application.Current.Dispatcher))
        {
            InitializeComponent();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            Closing += MainWindow_OnClosing;
        }

        private void MainWindow_OnClosing(object sender, CancelEventArgs e)
        {
            if (CanBeClosed())
            {
                // Shuts down the application rather than only closing this window.
                Application.Current.Shutdown();
            }
            else
            {
                e.Cancel = true;
            }
        }

        private bool CanBeClosed()
        {
            var viewModel = DataContext as MainViewModel;
            var hasMainViewModel = viewModel != null;
            var isClosingBlocked = viewModel?.OptaneVm?.IsClosingBlocked == true;
            // Closing is allowed when DataContext is not a MainViewModel or when the flag is not
            // true, so a null OptaneVm or a null flag counts as not blocked.
            return !hasMainViewModel || !isClosingBlocked;
        }

        private void CloseExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            if (!CanBeClosed())
            {
                WindowState = WindowState.Minimized;
            }
            else
            {
                Application.Current.Shutdown();
            }
        }

        private void MinimizeExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            WindowState = WindowState.Minimized;
        }
    }

}
