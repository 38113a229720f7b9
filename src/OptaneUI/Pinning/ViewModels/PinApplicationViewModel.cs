/*
 * Holds a pinned application's path for the list. The name is the file name without extension, and
 * every Icon read builds a new FileDetails.
 */
using System.IO;
using Intel.Optane.Pinning;
using OptaneUI.Pinning.Models;

namespace OptaneUI.Pinning.ViewModels
{
    /// <summary>
    /// A pinned application in the application tab's list.
    /// </summary>
    public class PinApplicationViewModel
    {
        public PinApplicationViewModel(PinApplication application)
        {
            ExePath = application.Path;
        }

        public string ExePath { get; }

        public string Name => Path.GetFileNameWithoutExtension(ExePath);

        public FileDetails Icon => new FileDetails(ExePath);
    }
}
