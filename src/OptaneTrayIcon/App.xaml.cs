/*
 * Starts the tray application and shuts it down. On startup it first checks whether this is the
 * only application process; if not, it passes a callback that brings the existing MainWindow to
 * the front, then exits. Otherwise it loads the taskbar icon resource and calls
 * StartupManager.Start with the mock-storage settings, command-line arguments, a balloon notifier
 * and a popup view model. Unhandled dispatcher exceptions show a localized error, are logged and
 * end the app with an error code.
 */
using System;
using System.Windows;

using Hardcodet.Wpf.TaskbarNotification;

using Utils.Logging;

using WpfResources.Controls;

using Optane.UI;
using OptaneUI.Optane.Enabling.ViewModels;

using Localization.Languages;

namespace OptaneTrayIcon
{
    public partial class App : Application
    {
        private TaskbarIcon _notifyIcon;

        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var showMainWindowAction = new Action<IDraggableNotClosableWindow>(window =>
            {
                // Storing the window as MainWindow lets the single-instance callback below find it
                // later.
                MainWindow = window as Window;
            });

            StartupManager startupMgr = new StartupManager(showMainWindowAction);
            if (!SingleInstanceAppManager.Instance.IsTheOnlyApplicationProcess(() =>
                {
                    // Dispatcher.Invoke runs ShowOnTop on the UI thread; the as-cast and ?. skip
                    // it while MainWindow is null or lacks that interface.
                    this.Dispatcher.Invoke(() =>
                    {
                        (MainWindow as IDraggableNotClosableWindow)?.ShowOnTop();
                    });
                }))
            {
                Shutdown();
                return;
            }


            // FindResource throws if no resource has this key.
            _notifyIcon = (TaskbarIcon)FindResource("notifyIcon");

            var notifier = new OptaneUI.Balloons.BalloonUserNotifier();

            // Because OnStartup is async void, an exception from Start is rethrown on the
            // dispatcher and reaches OnDispatcherUnhandledException.
            await startupMgr.Start(
                OptaneTrayIcon.Properties.Settings.Default.UseMockStorageDataProvider,
                OptaneTrayIcon.Properties.Settings.Default.MockReadStatusFileName,
                OptaneTrayIcon.Properties.Settings.Default.MockWriteStatusFileName,
                Environment.GetCommandLineArgs(),
                notifier,
                new PopupWithEventsViewModel());
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Still null when a second instance shut down before creating the icon.
            _notifyIcon?.Dispose();
            base.OnExit(e);
        }

        public App()
            : base()
        {
            this.Dispatcher.UnhandledException += OnDispatcherUnhandledException;
        }

        private void OnDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            MessageBox.Show(
                    string.Format(Localization.Languages.Resources.ERROR_GENERIC, Localization.Languages.Resources.INTEL_OPTANE_MEMORY_PAGE),
                    Localization.Languages.Resources.ERROR,
                    MessageBoxButton.OK);

            Log4NetMediator.Logger.Fatal("Unexpected error", e.Exception);

            Shutdown((int)ExitCode.UNHANDLED_EXEPTION);

            // Marking it handled keeps WPF from treating the exception as unhandled after Shutdown
            // has been requested.
            e.Handled = true;
        }
    }
}
