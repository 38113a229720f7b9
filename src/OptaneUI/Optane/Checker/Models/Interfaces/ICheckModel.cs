/*
 * Contract for one requirement check: its current status, an event raised when the status changes,
 * and text to show on failure.
 */
using System;
using OptaneUI.Optane.Checker.Enums;

namespace OptaneUI.Optane.Checker.Models.Interfaces
{
    public interface ICheckModel
    {
        /// <summary>
        /// Emits when check status changed
        /// </summary>
        event EventHandler StatusChanged;

        CheckStatus Status { get; }
        string FailedMessage { get; }
        string Suggestion { get; }
    }
}
