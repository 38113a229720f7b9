using WpfResources.Controls;

namespace OptaneUI.Optane.Enabling.Views
{
    /// <summary>
    /// The first-use window that offers to enable Optane memory.
    /// </summary>
    public partial class PopupWithEventsView : DraggableNotClosableWindow
    {
        public PopupWithEventsView()
        {
            InitializeComponent();
        }
    }
}
