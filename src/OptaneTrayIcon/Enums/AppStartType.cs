/*
 * Names the three start modes: standard, first use, or tray.
 */
namespace OptaneTrayIcon.Enums
{
    public enum AppStartType
    {
        Standard,
        FirstUse,
        InTray
    }
}
