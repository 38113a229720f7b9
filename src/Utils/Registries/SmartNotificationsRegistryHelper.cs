/*
 * Stores one flag as a DWORD under the current user's program key. Reading opens the key
 * read-only; writing creates the key when it is missing.
 */
using Microsoft.Win32;

namespace Utils.Registries
{
    /// <summary>
    /// Keeps the user's choice about SMART event notifications under the program's registry key.
    /// </summary>
    public static class SmartNotificationsRegistryHelper
    {
        internal const string PROGRAM_KEY = @"Software\OptaneUI";
        private const string SMART_NOTIFICATIONS_DISABLED_VALUE = "SmartEventNotificationsDisabled";

        public static bool GetSmartEventNotificationsDisabled()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(PROGRAM_KEY))
            {
                // A missing key, a missing value or a value that is not a DWORD reads as false.
                // Any nonzero DWORD reads as true.
                return key?.GetValue(SMART_NOTIFICATIONS_DISABLED_VALUE) is int value && value != 0;
            }
        }

        public static void SetSmartEventNotificationsDisabled(bool disabled)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(PROGRAM_KEY))
            {
                key.SetValue(SMART_NOTIFICATIONS_DISABLED_VALUE, disabled ? 1 : 0, RegistryValueKind.DWord);
            }
        }
    }
}
