/*
 * Drives the Optane model through enabling, disabling, refusal and cancellation on a TestSystem,
 * then checks the order of statuses, the screens built on the model and the files the system
 * writes. Each test builds its own TestSystem, so no state is shared between tests.
 * TestSystem.Enabled starts from a system whose cache is already enabled. Commands that run in the
 * background are followed by TestSystem.WaitUntil on the expected status, while awaited model
 * calls are checked straight away. PrepareEnabling with 0 and 1 gives an operation that succeeds,
 * and with 0 and 2 one the middleware refuses.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Localization.Languages;
using OptaneUI.Optane.Disabling.ViewModels;
using OptaneUI.Optane.Enabling.ViewModels;
using OptaneUI.Optane.ViewModels;
using Utils.Enums;
using Utils.Errors;
using System.Threading.Tasks;
using Xunit;

namespace OptaneUI.Tests
{
    public class OptaneOperationTests
    {
        /// <summary>
        /// Returns a list that the StatusChanged handler fills with each new status, skipping
        /// events whose status didn't change, so a repeat is recorded once. It only sees changes
        /// raised after this call.
        /// </summary>
        private static List<OptaneStatusEnum> RecordStatuses(TestSystem system)
        {
            var statuses = new List<OptaneStatusEnum>();
            system.Model.StatusChanged += (sender, e) =>
            {
                if (e.NewStatus != e.OldStatus)
                {
                    statuses.Add(e.NewStatus);
                }
            };
            return statuses;
        }

        [Fact]
        public async Task EnablingRunsThroughTheStatusesToRestartAndTheRestartEnables()
        {
            var system = new TestSystem();
            // CheckerValidation must finish before Status is read, and a fresh TestSystem
            // validates to Disabled.
            await system.Model.CheckerValidation();
            Assert.Equal(OptaneStatusEnum.Disabled, system.Model.Status);
            // Recording starts after validation, so the Disabled status it produced is not in the
            // list.
            var statuses = RecordStatuses(system);

            system.Model.PrepareEnabling(0, 1);
            new WarningBeforeEnablingViewModel(system.Model).ProceedEnabling.Execute(null);
            // ProceedEnabling is not awaited, so the test polls until RestartRequired before it
            // reads the recorded sequence.
            TestSystem.WaitUntil(() => system.Model.Status == OptaneStatusEnum.RestartRequired);

            // All five statuses must appear, in this order, with UserAction first and
            // RestartRequired last.
            Assert.Equal(new[] { OptaneStatusEnum.UserAction, OptaneStatusEnum.Enabling, OptaneStatusEnum.InProgressEnable, OptaneStatusEnum.Finalizing, OptaneStatusEnum.RestartRequired }, statuses.ToArray());
            Assert.Equal("SATA HDD 1TB", system.Model.SlowDisk.ModelName);
            // Until the restart, the enabling exists only as this pending file.
            Assert.True(File.Exists(system.PendingFile));

            // RebootCommand plays the restart: afterwards the status is Enabled, the pending file
            // is gone and the state file records the cache as enabled.
            new CompletedOptaneViewModel(system.Model, "", "").RebootCommand.Execute(null);
            Assert.Equal(OptaneStatusEnum.Enabled, system.Model.Status);
            // The fast disk is the one with id 0, the first argument given to PrepareEnabling.
            Assert.Equal(0u, system.Model.FastDisk.Id);
            Assert.False(File.Exists(system.PendingFile));
            Assert.Contains("IsOptaneEnabled=\"true\"", File.ReadAllText(system.StateFile));
        }

        [Fact]
        public async Task EnablingProgressIsReportedInPercent()
        {
            var system = new TestSystem();
            var progress = new List<uint>();
            // Every InProgressEnable event must carry a determinate progress value.
            system.Model.StatusChanged += (sender, e) =>
            {
                if (e.NewStatus == OptaneStatusEnum.InProgressEnable)
                {
                    progress.Add(e.Progress);
                    Assert.True(e.IsProcessInProgress && !e.IsProcessIndeterminate);
                }
            };
            // The screen is built before enabling, so it receives the model's events. Its step
            // numbers 2 and 3 come back through STEPS_INFO.
            var screen = new ProgressOptaneViewModel(system.Model, "", true, 2, 3);

            system.Model.PrepareEnabling(0, 1);
            await system.Model.EnableOptane();

            // Eleven values, 0, 10, 20 and so on up to 100, each reported once, in order.
            Assert.Equal(Enumerable.Range(0, 11).Select(step => (uint)step * 10), progress);
            Assert.Equal(100u, screen.Progress);
            Assert.Equal(string.Format(Resources.STEPS_INFO, 2, 3), screen.StepsInfoText);
        }

        [Fact]
        public async Task AnOperationTheMiddlewareRefusesEndsInFatalException()
        {
            var system = new TestSystem();
            // The 2 makes the middleware refuse, and EnableOptane ends in FatalException with
            // EnableFailed instead of throwing.
            system.Model.PrepareEnabling(0, 2);
            await system.Model.EnableOptane();
            Assert.Equal(OptaneStatusEnum.FatalException, system.Model.Status);
            Assert.Equal(OptaneError.EnableFailed, system.Model.Error);

            // A failed disable replaces the error with DisableFailed, and the main view then shows
            // the error screen.
            await system.Model.DisableOptane();
            Assert.Equal(OptaneError.DisableFailed, system.Model.Error);
            Assert.IsType<OptaneEventViewModel>(new MainOptaneViewModel(system.Model).CurrentViewModel);
        }

        [Fact]
        public async Task DisableScreenShowsTheConfigurationAndDisablingWaitsForRestart()
        {
            var system = new TestSystem(TestSystem.Enabled);
            await system.Model.CheckerValidation();
            // On an enabled system the main view opens on the disable screen.
            var screen = Assert.IsType<DisableOptaneViewModel>(new MainOptaneViewModel(system.Model).CurrentViewModel);

            Assert.True(screen.ShowConfiguration);
            Assert.Equal(string.Format(Resources.STATUS_ENABLED_INFORMATION, "SATA HDD 1TB"), screen.EnabledStatus);
            Assert.Equal("Optane memory module 16GB (0:0:0:0)", screen.FastDiskCapacityDisplay);
            Assert.Equal(string.Format(Resources.FIRMWARE_VERSION, "CC43"), screen.SlowDiskFirmwareVersionDisplay);
            Assert.True(screen.DoesSlowDiskFirmwareRequiresUpdate);
            Assert.False(screen.DoesFastDiskFirmwareRequiresUpdate);
            // 24GB is the sum of the 16GB module and 8GB of RAM.
            Assert.Equal($"24GB: 16GB {Resources.INTEL_OPTANE} + 8GB RAM", screen.TotalInstalledSystemMemory);
            Assert.Equal(Resources.SMART_EVENT_SLOW_WARNING, screen.SmartEventWarning);
            Assert.Contains("1000.2 GB", screen.UsableDriveCapacity);

            // The setting outlives the screen: a new screen on the same model reads back what the
            // first one set, in both directions.
            screen.DisableSmartEventNotifications = true;
            Assert.True(new DisableOptaneViewModel(system.Model).DisableSmartEventNotifications);
            screen.DisableSmartEventNotifications = false;
            Assert.False(new DisableOptaneViewModel(system.Model).DisableSmartEventNotifications);

            // DisableOptaneCommand is not awaited either, hence the wait for RestartRequired.
            screen.DisableOptaneCommand.Execute(null);
            TestSystem.WaitUntil(() => system.Model.Status == OptaneStatusEnum.RestartRequired);
            Assert.True(File.Exists(system.PendingFile));
        }

        [Fact]
        public async Task CancellingTheWarningGivesDisabledAndClosingAnErrorGivesTheVolumeStatus()
        {
            var system = new TestSystem();
            system.Model.PrepareEnabling(0, 1);
            // Cancelling the warning after PrepareEnabling returns the model to Disabled.
            new WarningBeforeEnablingViewModel(system.Model).CancelEnabling.Execute(null);
            Assert.Equal(OptaneStatusEnum.Disabled, system.Model.Status);

            var enabled = new TestSystem(TestSystem.Enabled);
            // Closing an error goes back to the volume's real status: Enabled here, and
            // RestartRequired once a disable is pending.
            enabled.Model.Status = OptaneStatusEnum.FatalException;
            new OptaneEventViewModel(enabled.Model).CloseErrorCommand.Execute(null);
            Assert.Equal(OptaneStatusEnum.Enabled, enabled.Model.Status);

            await enabled.Model.DisableOptane();
            enabled.Model.Status = OptaneStatusEnum.SystemException;
            new OptaneEventViewModel(enabled.Model).CloseErrorCommand.Execute(null);
            Assert.Equal(OptaneStatusEnum.RestartRequired, enabled.Model.Status);
        }
    }
}
