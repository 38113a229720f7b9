/*
 * Declares the single-instance check, which takes a callback for pings from later processes.
 */
using System;

namespace OptaneTrayIcon.Interfaces
{
    public interface ISingleInstanceAppManager
    {
        bool IsTheOnlyApplicationProcess(Action actionOnPingFromAnotherProcess);
    }
}
