/*
 * Contract for refreshing a file system item tree for a volume against a pinned files collection,
 * with a wait for the refresh and progress reporting.
 */
using System;
using Intel.Optane.Pinning;

namespace OptaneUI.Pinning.Models
{
    public interface IPinItemsFinder
    {
        void Refresh(IPinnedFilesCollection pinnedFilesCollection, string optaneVolumeName);
        FileSystemItem RootItem { get; }
        void WaitForRefresh();
        byte ProgressOfRefresh { get; }
        bool InProgress { get; }
        event EventHandler<ProgressUpdatedEventArgs> ProgressOfRefreshUpdated;
    }
}
