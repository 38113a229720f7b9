/*
 * Derives pinning availability from the cache volume's status, probing the pinning service only
 * when the volume is enabled. It recomputes on construction and on every status event of the
 * model, and raises AvailabilityChanged only when the derived state differs from the last one.
 */
using System;
using Intel.Optane.Pinning;
using OptaneUI.Optane.Models;
using Utils.Enums;
using Utils.Logging;

namespace OptaneUI.Pinning.Models
{
    /// <summary>
    /// Pinning is active while Optane is enabled and the pinning service answers.
    /// </summary>
    public class PinningStatusModel : IPinningStatusModel
    {
        private readonly IOptaneModel _optaneModel;
        private readonly PinningApi _api;

        public PinningStatusModel(IOptaneModel optaneModel, PinningApi api)
        {
            _optaneModel = optaneModel;
            _api = api;
            _optaneModel.StatusChanged += (sender, e) => RefreshStatus();
            RefreshStatus();
        }

        /// <summary>
        /// GetAvailabilityState never returns UnknownIssue, so the constructor's first refresh
        /// always replaces it. That refresh raises the event before any outside handler can be
        /// attached.
        /// </summary>
        public PinningAvailabilityState AvailabilityState { get; private set; } = PinningAvailabilityState.UnknownIssue;

        public string OptaneVolumePath => _api.OptaneVolumePath;

        public Version Version => _api.Version;

        public event EventHandler<PinningAvailabilityState> AvailabilityChanged;

        public void RefreshStatus()
        {
            var state = GetAvailabilityState();
            if (state == AvailabilityState)
            {
                return;
            }

            AvailabilityState = state;
            AvailabilityChanged?.Invoke(this, state);
        }

        private PinningAvailabilityState GetAvailabilityState()
        {
            switch (_optaneModel.Status)
            {
                case OptaneStatusEnum.Enabled:
                    try
                    {
                        // The result is discarded; the call only proves the service answers. Any
                        // exception means unreachable and is logged as a warning.
                        _api.GetPinnedApplications();
                        return PinningAvailabilityState.Active;
                    }
                    catch (Exception ex)
                    {
                        Log4NetMediator.Logger.Warn("The pinning service does not answer", ex);
                        return PinningAvailabilityState.ServiceUnreachable;
                    }
                case OptaneStatusEnum.Enabling:
                case OptaneStatusEnum.InProgressEnable:
                case OptaneStatusEnum.Finalizing:
                case OptaneStatusEnum.Disabling:
                case OptaneStatusEnum.InProgressDisable:
                    // Each progress report refreshes too, but gives the same state, so no event
                    // follows.
                    return PinningAvailabilityState.OperationInProgress;
                default:
                    return PinningAvailabilityState.OptaneDisabled;
            }
        }
    }
}
