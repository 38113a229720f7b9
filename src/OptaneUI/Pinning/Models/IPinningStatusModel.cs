/*
 * Contract for pinning availability: current state, volume path and version, with a refresh call
 * and a state change event.
 */
using System;

namespace OptaneUI.Pinning.Models
{
    public interface IPinningStatusModel
    {
        PinningAvailabilityState AvailabilityState { get; }
        string OptaneVolumePath { get; }
        Version Version { get; }

        event EventHandler<PinningAvailabilityState> AvailabilityChanged;
        void RefreshStatus();
    }
}
