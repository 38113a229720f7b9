using System.IO;
using OptaneUI.Pinning.Models;
using Utils;

namespace OptaneUI.Pinning.ViewModels
{
    /// <summary>
    /// A pinned file or folder in the file tab's list.
    /// </summary>
    public class PinItemViewModel
    {
        public PinItemViewModel(NormalizedPath path)
        {
            FullPath = path.ToString();
            IsDirectory = Directory.Exists(FullPath);
        }

        public string FullPath { get; }

        public bool IsDirectory { get; }

        public string Name => Path.GetFileName(FullPath);

        public FileDetails Icon => new FileDetails(FullPath);
    }
}
