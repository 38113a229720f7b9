namespace Utils.Enums
{
    /// <summary>
    /// States of the Optane volume and of the operations on it, as the model reports them.
    /// </summary>
    public enum OptaneStatusEnum
    {
        Initializing,
        NotSupported,
        Disabled,
        UserAction,
        Enabling,
        InProgressEnable,
        Finalizing,
        Disabling,
        InProgressDisable,
        RestartRequired,
        Enabled,
        Rebuilding,
        SlotMoved,
        DriverUpdateRequired,
        FatalException,
        SystemException
    }
}
