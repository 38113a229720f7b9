namespace Utils.Errors
{
    /// <summary>
    /// Which operation failed when the model reports FatalException.
    /// </summary>
    public enum OptaneError
    {
        None,
        EnableFailed,
        DisableFailed
    }
}
