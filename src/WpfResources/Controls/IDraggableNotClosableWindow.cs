namespace WpfResources.Controls
{
    /// <summary>
    /// What the start flow needs of a window: show it on top, hide it, close it and give it data.
    /// </summary>
    public interface IDraggableNotClosableWindow
    {
        void ShowOnTop();
        void Close();
        void Hide();
        bool IsVisible { get; }
        object DataContext { get; set; }
    }
}
