using Utils.Enums;

namespace Utils.EventArgs
{
    /// <summary>
    /// A status change of the model, with the progress of the running operation in percent.
    /// </summary>
    public class OptaneStatusChangedEventArgs : System.EventArgs
    {
        public OptaneStatusEnum OldStatus { get; }
        public OptaneStatusEnum NewStatus { get; }
        public uint Progress { get; }
        public bool IsProcessInProgress { get; }
        public bool IsProcessIndeterminate { get; }

        public OptaneStatusChangedEventArgs(OptaneStatusEnum oldStatus, OptaneStatusEnum newStatus, uint progress, bool isProcessInProgress, bool isProcessIndeterminate)
        {
            OldStatus = oldStatus;
            NewStatus = newStatus;
            Progress = progress;
            IsProcessInProgress = isProcessInProgress;
            IsProcessIndeterminate = isProcessIndeterminate;
        }
    }
}
