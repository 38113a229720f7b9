using WpfResources.Controls;

namespace WpfResources.Utils
{
    /// <summary>
    /// Makes the windows of the start flow.
    /// </summary>
    public interface IWindowFactory
    {
        T GetWindow<T>() where T : IDraggableNotClosableWindow, new();
    }
}
