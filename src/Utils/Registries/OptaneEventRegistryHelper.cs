using Microsoft.Win32;

namespace Utils.Registries
{
    /// <summary>
    /// The Optane events that were stored for the error screen, under the program's registry key.
    /// </summary>
    public static class OptaneEventRegistryHelper
    {
        private const string EVENTS_KEY = SmartNotificationsRegistryHelper.PROGRAM_KEY + @"\Events";

        public static void DeleteOptaneEventsRegistries()
        {
            Registry.CurrentUser.DeleteSubKeyTree(EVENTS_KEY, false);
        }
    }
}
