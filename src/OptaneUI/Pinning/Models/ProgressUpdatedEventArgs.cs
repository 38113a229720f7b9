/*
 * Carries the percentage and running flag that PinItemsFinder raises through
 * ProgressOfRefreshUpdated.
 */
using System;

namespace OptaneUI.Pinning.Models
{
    public class ProgressUpdatedEventArgs: System.EventArgs
    {
        public byte Progress { get; private set; }
        public bool InProgress { get; private set; }

        public ProgressUpdatedEventArgs(byte newProgress, bool inProgress)
        {
            Progress = newProgress;
            InProgress = inProgress;
        }
    }
}
