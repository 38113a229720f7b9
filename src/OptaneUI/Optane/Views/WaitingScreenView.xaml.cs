/*
 * Drives ProgressCtrl from the view's lifetime and its data context. The control starts on first
 * load and is cancelled on unload. It is advanced or finished whenever the bound view model raises
 * PropertyChanged.
 */
using System.ComponentModel;
using OptaneUI.BaseClasses;
using OptaneUI.Optane.ViewModels;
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
        /// Waiting screen; its progress control runs while the screen is shown and follows the
        /// progress that the screen's view model reports.
        /// </summary>
        public WaitingScreenView()
        {
             InitializeComponent(); 
             Loaded += StartProgress;
             Unloaded += (sender, e) => ProgressCtrl.CancelProgress();
             DataContextChanged += OnDataContextChanged;
        }

        private void StartProgress(object sender, RoutedEventArgs e)
        {
            // StartProgress unsubscribes itself, so the control is started only on the first
            // Loaded and not on later reloads.
            Loaded -= StartProgress;
            ProgressCtrl.Start();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Moving the handler from the old view model to the new one stops a replaced view
            // model from still driving the control.
            if (e.OldValue is INotifyPropertyChanged oldViewModel)
            {
                oldViewModel.PropertyChanged -= OnProgressChanged;
            }
            if (e.NewValue is INotifyPropertyChanged newViewModel)
            {
                newViewModel.PropertyChanged += OnProgressChanged;
            }
        }

        private async void OnProgressChanged(object sender, PropertyChangedEventArgs e)
        {
            var progress = (sender as ProgressOptaneViewModel)?.Progress;
            // Progress is re-read on any property change. A null value, including a sender that is
            // not a ProgressOptaneViewModel, fails both tests and is ignored.
            if (progress >= 100)
            {
                await ProgressCtrl.FinishProgress();
            }
            else if (progress != null)
            {
                // The percentage becomes a fraction, e.g. 40 gives 0.4.
                ProgressCtrl.UpdateProgress(progress.Value / 100.0);
            }
        }
    }
}
