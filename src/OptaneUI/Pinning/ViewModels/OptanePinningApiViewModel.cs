/*
 * Builds one pinning service client and one status model lazily, on the first
 * GetPinningApiViewModel call, and shares them between the pinning tabs. Availability changes are
 * passed on as a plain bool through ApiStatusChanged. Errors are either shown in a message box or,
 * for migration, logged and swallowed.
 */
using System;
using System.Windows;
using Intel.Optane.Pinning;
using Localization.Languages;
using OptaneUI.Optane.Models;
using OptaneUI.Pinning.Models;
using Utils;
using Utils.Logging;

namespace OptaneUI.Pinning.ViewModels
{
    /// <summary>
    /// The pinning service as the pinning tabs share it, with whether it can be used now.
    /// </summary>
    public class OptanePinningApiViewModel
    {
        /// <summary>
        /// Lazy's default mode is thread-safe, so concurrent first calls still build only one
        /// instance.
        /// </summary>
        private static readonly Lazy<OptanePinningApiViewModel> Instance = new Lazy<OptanePinningApiViewModel>(() =>
        {
            var api = new PinningApi();
            return new OptanePinningApiViewModel(new PinningStatusModel(OptaneModel.Instance, api), api);
        });

        private readonly IPinningStatusModel _statusModel;

        private OptanePinningApiViewModel(IPinningStatusModel statusModel, PinningApi api)
        {
            _statusModel = statusModel;
            Api = api;
            // Every state change fires, but as a bool only. Example: ServiceUnreachable followed
            // by OptaneDisabled fires false twice in a row.
            _statusModel.AvailabilityChanged += (sender, state) => ApiStatusChanged?.Invoke(IsPinningAvailable);
        }

        public static OptanePinningApiViewModel GetPinningApiViewModel() => Instance.Value;

        /// <summary>
        /// Raised with whether pinning is available when that changes.
        /// </summary>
        public event Action<bool> ApiStatusChanged;

        public PinningApi Api { get; }

        /// <summary>
        /// Only Active counts; every other state, an unreachable service included, gives false.
        /// </summary>
        public bool IsPinningAvailable => _statusModel.AvailabilityState == PinningAvailabilityState.Active;

        public string OptaneVolumePath => _statusModel.OptaneVolumePath;

        public Version PinningVersion => _statusModel.Version;

        public void NotifyPinningError(PinError error)
        {
            MessageBox.Show(string.Format(Resources.PINNING_ERROR, error), AssemblyHelper.Instance.AssemblyProduct,
                            MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public void TriggerMigrationIgnoreError()
        {
            try
            {
                // Only PinException is caught; other exceptions reach the caller.
                Api.TriggerMigration();
            }
            catch (PinException ex)
            {
                Log4NetMediator.Logger.Warn($"Migration failed ({ex.InternalError})", ex);
            }
        }
    }
}
