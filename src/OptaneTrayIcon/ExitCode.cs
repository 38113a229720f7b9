namespace Optane.UI
{
    /// <summary>
    /// The program's exit codes.
    /// </summary>
    public enum ExitCode
    {
        SUCCESS = 0,
        UNHANDLED_EXEPTION = 1
    }
}
