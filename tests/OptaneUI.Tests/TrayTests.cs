/*
 * Checks that the tray view model's tooltip and its permission to close follow the shared model's
 * status. Also checks that SingleInstanceAppManager reports another running instance while its
 * named mutex is held.
 */
using System.Threading;
using Localization.Languages;
using OptaneTrayIcon;
using OptaneTrayIcon.ViewModels;
using Utils.Enums;
using System.Threading.Tasks;
using Xunit;

namespace OptaneUI.Tests
{
    public class TrayTests
    {
        [Fact]
        public async Task TooltipAndClosingFollowTheStatus()
        {
            var system = new TestSystem(TestSystem.Enabled);
            var tray = new NotifyIconViewModel(system.Model);

            // A disable leaves a restart pending, which the tray shows and allows closing on.
            await system.Model.DisableOptane();
            Assert.Equal(Resources.RESTART_REQUIRED_MESSAGE, tray.TrayIconToolTipText);
            Assert.True(tray.CanBeClosed);

            // While an operation runs the tray reports progress and refuses to close.
            system.Model.Status = OptaneStatusEnum.Disabling;
            Assert.Equal(Resources.DISABLE_OPERATION, tray.TrayIconToolTipText);
            Assert.True(tray.IsProcessInProgress);
            Assert.False(tray.CanBeClosed);

            system.Model.Status = OptaneStatusEnum.UserAction;
            Assert.Equal(Resources.STATUS_DISABLED_INFORMATION, tray.TrayIconToolTipText);
            Assert.True(tray.CanBeClosed);

            system.Model.Status = OptaneStatusEnum.DriverUpdateRequired;
            Assert.Equal(Resources.DRIVER_UPDATE_REQUIRED_MESSAGE, tray.TrayIconToolTipText);
            Assert.True(tray.CanBeClosed);

            // After Reboot, the enabled tooltip names an unknown drive together with the system.
            system.Model.Reboot();
            system.Model.Status = OptaneStatusEnum.Enabled;
            Assert.Equal(string.Format(Resources.STATUS_ENABLED_INFORMATION, Resources.DRIVE_UNKNOWN_NAME_WITH_SYSTEM), tray.TrayIconToolTipText);
        }

        [Fact]
        public void SecondManagerFindsTheMutexHeldAndReturnsFalse()
        {
            const string mutexName = "{6A1B7F3C-0D52-4C43-9E5B-OPTANE-TESTS}";
            // The test itself holds the named mutex, as a first instance would. The manager must
            // return false without calling the callback.
            using (new Mutex(true, mutexName, out var created))
            {
                Assert.True(created);
                var pinged = false;
                Assert.False(new SingleInstanceAppManager(mutexName, "OptaneUITestsPipe").IsTheOnlyApplicationProcess(() => pinged = true));
                Assert.False(pinged);
            }
        }
    }
}
