using OptaneUI.Pinning.Models;

namespace OptaneUI.Pinning.EventArgs
{
    /// <summary>
    /// A node that was added below another in the pinned-file tree.
    /// </summary>
    public class NewChildAddedEventArgs : System.EventArgs
    {
        public NewChildAddedEventArgs(FileSystemItem childItem)
        {
            ChildItem = childItem;
        }

        public FileSystemItem ChildItem { get; }
    }
}
