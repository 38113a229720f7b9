using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OptaneTrayIcon.Enums;
using OptaneUI;
using OptaneUI.Balloons;
using OptaneUI.Main.Views;
using OptaneUI.Optane.Enabling.ViewModels;
using OptaneUI.Optane.Enabling.Views;
using OptaneUI.Optane.Models;
using StorageManager;
using Utils;
using Utils.Enums;
using Utils.EventArgs;
using Utils.Exceptions;
using Utils.Interfaces;
using Utils.Logging;
using WpfResources.Controls;
using WpfResources.Utils;

namespace OptaneTrayIcon
{
    public class StartupManager
    {
        private readonly Action<IDraggableNotClosableWindow> _updateWindowAction;
        private readonly IMiddlewareManager _middlewareManager;
        private readonly IOptaneModel _optaneModel;
        private readonly IWindowFactory _windowFactory;
        private readonly string _executableLocation;

        private IDraggableNotClosableWindow _currentWindow;
        /// <summary>
        /// Setting null or a window of the same type as the current one is ignored. Otherwise the
        /// old window is closed, and the new one is shown only if the old one was visible, so a
        /// hidden tray start stays hidden.
        /// </summary>
        private IDraggableNotClosableWindow CurrentWindow
        {
            get => _currentWindow;
            set
            {
                if (value == null)
                {
                    return;
                }
                if (_currentWindow != null && _currentWindow.GetType() == value.GetType())
                {
                    return;
                }

                var showWhenClose = _currentWindow?.IsVisible;
                _currentWindow?.Close();
                _currentWindow = value;
                if (showWhenClose == true)
                {
                    _currentWindow.ShowOnTop();
                }
                // Reports every real window change to the owner, including ones that are not
                // shown.
                _updateWindowAction.Invoke(value);
            }
        }
        #region UI command-line switches

        //./OptaneUI.exe -t 
        //open the app in the tray

        //./OptaneUI.exe -f 
        //open UI with popup to enable optane

        //dash notation used instead of double slash, bacause of bug in lib used for parsing
        private const string NEW_UI_AUTOSTART_ARGUMENT = "-t";
        /// <summary>
        /// Name of the value under the machine-wide Run key; writing it again overwrites the
        /// earlier command line.
        /// </summary>
        private const string UI_AUTOSTART_REGVALUE_NAME = "OptaneMemoryUI";

        private AppStartType _startType = AppStartType.Standard;
        private readonly Mono.Options.OptionSet _optionSet;

        #endregion

        /// <summary>
        /// Create a new instance of StartupManager
        /// </summary>
        public StartupManager(Action<IDraggableNotClosableWindow> updateWindowAction)
            : this(updateWindowAction, MiddlewareManager.Instance, OptaneModel.Instance, new WindowFactory(), AssemblyHelper.Instance)
        {
        }

        /// <summary>
        /// Create a new instance of StartupManager
        /// </summary>
        internal StartupManager(Action<IDraggableNotClosableWindow> updateWindowAction, IMiddlewareManager middlewareManager, IOptaneModel optaneModel, IWindowFactory windowFactory, IAssemblyHelper assemblyHelper)
        {
            _updateWindowAction = updateWindowAction;
            _middlewareManager = middlewareManager;
            _optaneModel = optaneModel;
            _windowFactory = windowFactory;
            _executableLocation = assemblyHelper.AssemblyLocation;

            // The option callbacks change _startType while parsing; if both -f and -t are given,
            // the one parsed last wins.
            _optionSet = new Mono.Options.OptionSet() {
                { "f|firstUse", "Opens OptaneUI with option to enable Optane.", v => _startType = AppStartType.FirstUse },
                { "t|onTray", "Opens OptaneUI hidden in tray.", v => _startType = AppStartType.InTray }
            };
        }

        /// <summary>
        /// Starts middleware Init task and defines UI flow depending on current OptaneUI state
        /// </summary>
        public async Task Start(bool useMockStorageDataProvider, string mockReadStatusFileName, string mockWriteStatusFileName, IEnumerable<string> commandLineArguments, BalloonUserNotifier balloonUserNotifier, IPopupWithEventsViewModel popupViewModel)
        {
            if (balloonUserNotifier != null)
            {
                //show MainWindow on Balloon click
                balloonUserNotifier.UserClicked += (sender, args) =>
                                                   {
                                                       CurrentWindow?.ShowOnTop();
                                                   };
            }

            //parse program arguments
            _optionSet.Parse(commandLineArguments); 

            //run middleware initialization task
            //to process the results later
            Task middlewareInitTask = _middlewareManager.Init(useMockStorageDataProvider,
                                                              mockReadStatusFileName,
                                                              mockWriteStatusFileName,
                                                              ProductInfo.ProductId);

            //show popup window informing about Optane usage
            //if user decides to not enable the Optane - set app to minimized in tray
            if (_startType == AppStartType.FirstUse)
            {
                // A first-use launch rewrites autostart so that later system starts pass -t and
                // open straight to the tray.
                UpdateAutostartRegisterArguments(); 

                // Awaiting the popup lets middleware initialization keep running in the background
                // while the user decides.
                _startType = await OpenPopupWindow(popupViewModel);
            }

            // Balloons stay suppressed until the first-use popup has been dealt with.
            if (balloonUserNotifier != null)
            {
                //allow to show balloons from now
                balloonUserNotifier.ShowNotifications = true;
            }

            //after popup close the start window for better user experience
            OpenStartWindow(); 

            // Whatever the initialization outcome, every path ends by opening the main window, so
            // the UI never stays on the start window.
            try
            {
                //await middleware result and check exceptions 
                await middlewareInitTask;

                //open right window for optane according to optane model state
                await OpenOptaneUiWindow();
            }

            //check if reboot is pending
            catch (OptaneException ex)
                        {
                Log4NetMediator.Logger.Fatal("Reboot is pending for the application", ex);
                OpenMainWindow();
            }

            catch (Exception ex)
                        {
                Log4NetMediator.Logger.Fatal("Error initializing middleware", ex);
                OpenMainWindow();
            }
        }

        /// <summary>
        /// Shows popup that describes cdr and OptaneUI usage
        /// </summary>
        private async Task<AppStartType> OpenPopupWindow(IPopupWithEventsViewModel popupViewModel)
        {
            // Subscribe before showing the window so that a close that happens straight away is
            // not missed.
            popupViewModel.PopupClose += EventWaiter.WaitForEvent(out Task taskWait, () => true);
            CurrentWindow = _windowFactory.GetWindow<PopupWithEventsView>();

            // With no popup window, first use falls back to a standard start without asking.
            if (CurrentWindow == null)
            {
                return AppStartType.Standard;
            }

            CurrentWindow.DataContext = popupViewModel;
            CurrentWindow.ShowOnTop();

            await taskWait;

            // A true dialog result means the user chose to enable; any other close sends the app
            // to the tray.
            if (popupViewModel.DialogResult)
            {
                return AppStartType.Standard;
            }

            CurrentWindow.Hide();
            return AppStartType.InTray;
        }

        /// <summary>
        /// Show splash window
        /// </summary>
        private void OpenStartWindow()
        {
            // Always created, even in tray mode, so that CurrentWindow has a window to close
            // later; it is only shown for non-tray starts.
            CurrentWindow = _windowFactory.GetWindow<StartWindow>();
            if (_startType != AppStartType.InTray)
            {
                CurrentWindow?.ShowOnTop();
            }
        }

        /// <summary>
        /// Open right window for optane according to optane model state
        /// </summary>
        private async Task OpenOptaneUiWindow()
        {
            await _optaneModel.CheckerValidation();
            OpenMainWindow();
        }

        /// <summary>
        /// Open main window
        /// </summary>
        private void OpenMainWindow()
        {
            var mainWindow = _windowFactory.GetWindow<MainWindow>();
            // When caching is already enabled, the statistics tab is selected before the window is
            // assigned.
            if (_optaneModel.Status == OptaneStatusEnum.Enabled)
            {
                ((OptaneUI.Main.ViewModels.MainViewModel)mainWindow.DataContext).StatisticsVm.IsSelected = true;
            }

            CurrentWindow = mainWindow;
        }

        /// <summary>
        /// Update registry value to make windows start app with argument specified in NEW_UI_AUTOSTART_ARGUMENT
        /// </summary>
        private void UpdateAutostartRegisterArguments()
        {
            if (_executableLocation == null)
            {
                Log4NetMediator.Logger.Warn("Assembly location unknown. Application autostart not scheduled");
                return;
            }

            try
            {
                // Opens the 64-bit registry view so a 32-bit process writes the same Run key as a
                // 64-bit one; writing HKLM needs admin rights.
                using var baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
                using var key = baseKey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (key == null)
                {
                    throw new Exception(@"Failed to open registry Key " + @"Software\Microsoft\Windows\CurrentVersion\Run");
                }

                // The path is quoted so that an install path with spaces still runs, e.g.
                // "C:\Program Files\x\OptaneUI.exe" -t.
                key.SetValue(UI_AUTOSTART_REGVALUE_NAME, $@"""{_executableLocation}"" {NEW_UI_AUTOSTART_ARGUMENT}");
            }
            catch (Exception ex)
            {
                // Failing to set autostart is not fatal; startup continues.
                Log4NetMediator.Logger.Warn("Error adding application to autostart", ex);
            }
        }
}
}
