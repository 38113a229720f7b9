using System;
using System.Diagnostics;
using Utils.Logging;

namespace Utils
{
    /// <summary>
    /// Opens the system event viewer on the application log, filtered to the program's own events.
    /// </summary>
    public static class EventViewerHelper
    {
        public static void OpenEventViewerWithQuery()
        {
            try
            {
                var query = $"*[System[Provider[@Name='{AssemblyHelper.Instance.AssemblyProduct}']]]";
                Process.Start("eventvwr.exe", $"/c:Application /f:\"{query}\"");
            }
            catch (Exception ex)
            {
                Log4NetMediator.Logger.Error("Unable to open the event viewer", ex);
            }
        }
    }
}
