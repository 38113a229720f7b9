/*
 * Start-up window that shuts down the whole application when the user closes it, but not when the
 * inherited ClosingFromWithinApplication flag is set. The close itself is never cancelled.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using WpfResources.Controls;

namespace OptaneUI.Main.Views
{
    public partial class StartWindow : DraggableWindow
    {
        public StartWindow()
            : base(new DispatcherSynchronizationContext(Application.Current.Dispatcher))
        {
            InitializeComponent();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            Closing += StartWindow_OnClosing;
        }

        protected void StartWindow_OnClosing(object sender, CancelEventArgs e)
        {
            if (!ClosingFromWithinApplication)
            {
                Application.Current.Shutdown();
            }
        }
    }
}
