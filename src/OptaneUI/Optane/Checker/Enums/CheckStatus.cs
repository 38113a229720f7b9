/*
 * Outcome of one requirement check or of all checks combined.
 */
namespace OptaneUI.Optane.Checker.Enums
{
    public enum CheckStatus
    {
        Passed,
        Failed,
        Unknown
    }
}
