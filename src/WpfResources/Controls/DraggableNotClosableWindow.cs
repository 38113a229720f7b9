using System.Windows;
using System.Windows.Input;

namespace WpfResources.Controls
{
    /// <summary>
    /// A borderless window moved by dragging it with the mouse. A close through the interface is the
    /// program's own, which ClosingFromWithinApplication tells the Closing handlers.
    /// </summary>
    public class DraggableNotClosableWindow : Window, IDraggableNotClosableWindow
    {
        public bool ClosingFromWithinApplication { get; private set; }

        public DraggableNotClosableWindow()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            MouseLeftButtonDown += (sender, args) => DragMove();
        }

        public virtual void ShowOnTop()
        {
            Show();
            if (WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
            }

            Activate();
            Topmost = true;
            Topmost = false;
        }

        void IDraggableNotClosableWindow.Close()
        {
            ClosingFromWithinApplication = true;
            Close();
        }
    }
}
