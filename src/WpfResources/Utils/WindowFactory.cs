using WpfResources.Controls;

namespace WpfResources.Utils
{
    /// <summary>
    /// Makes a new window of the asked type each time.
    /// </summary>
    public class WindowFactory : IWindowFactory
    {
        public T GetWindow<T>() where T : IDraggableNotClosableWindow, new() => new T();
    }
}
