/*
 * Pinning availability: either Active or one of the states that IPinningStatusModel can report.
 */
namespace OptaneUI.Pinning.Models
{
    public enum PinningAvailabilityState
    {
        OptaneDisabled,
        OperationInProgress,
        SkuTooSmall,
        ServiceUnreachable,
        FileCacheTooSmall,
        UnknownIssue,
        Active,
        DataDriveUnsupported
    }
}
