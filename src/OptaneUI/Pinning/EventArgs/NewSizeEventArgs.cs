namespace OptaneUI.Pinning.EventArgs
{
    /// <summary>
    /// Raised when the size of a node of the pinned-file tree changes.
    /// </summary>
    public class NewSizeEventArgs : System.EventArgs
    {
    }
}
