using System.Threading;

namespace WpfResources.Controls
{
    /// <summary>
    /// A draggable window that is shown through the UI thread's context, whichever thread asks.
    /// </summary>
    public class DraggableWindow : DraggableNotClosableWindow
    {
        private readonly SynchronizationContext _uiContext;

        public DraggableWindow(SynchronizationContext uiContext)
        {
            _uiContext = uiContext;
        }

        public override void ShowOnTop()
        {
            _uiContext.Send(state => base.ShowOnTop(), null);
        }
    }
}
