/*
 * Covers the statistics tab and the About model. The tab polls only while it is selected and the
 * cache is enabled. The About model lists third-party notices and flags unofficial builds.
 * Statistics models are built from a TestSystem's SystemData, Model and Middleware. The About test
 * passes a ProductAssembly whose version can be changed between checks.
 */
using System.Linq;
using OptaneUI.About.Copyright;
using OptaneUI.About.Models;
using OptaneUI.Pinning.ViewModels;
using OptaneUI.Statistics.Models;
using OptaneUI.Statistics.ViewModels;
using StorageManager;
using Utils.Enums;
using Utils.Interfaces;
using Xunit;

namespace OptaneUI.Tests
{
    public class StatisticsAndAboutTests
    {
        /// <summary>
        /// Assembly details with only a product name and a settable version. IsUnofficial follows
        /// changes made after the model is built.
        /// </summary>
        private class ProductAssembly : IAssemblyHelper
        {
            public string AssemblyLocation => null;
            public string AssemblyProduct => "Optane Memory UI";
            public string AssemblyCopyright => null;
            public string AssemblyCompany => null;
            public string AssemblyVersion { get; set; }
        }

        [Fact]
        public void SelectedTabPollsAndShowsStatisticsOnlyWhileEnabled()
        {
            var enabled = new TestSystem(TestSystem.Enabled);
            enabled.Model.Status = OptaneStatusEnum.Enabled;
            var model = new OptaneStatisticsModel(enabled.SystemData, enabled.Model, enabled.Middleware);
            var tab = new OptaneStatisticsViewModel(model);

            // Selecting the tab starts polling, and deselecting it stops polling.
            tab.IsSelected = true;
            Assert.True(model.IsPollingStatistics);
            TestSystem.WaitUntil(() => tab.AreStatisticsValid);
            // The hit rate 87.5 comes from the statistics in the TestSystem.Enabled state.
            Assert.Equal(87.5, model.OptaneStatistics.HitRate);
            Assert.StartsWith(Localization.Languages.Resources.STATISTICS_LAST_MIGRATION, tab.LastMigration);
            tab.IsSelected = false;
            Assert.False(model.IsPollingStatistics);

            // A cache that hasn't migrated yet has only the next migration: no made-up last date.
            var unmigrated = new TestSystem(state => { TestSystem.Enabled(state); state.Element("Statistics").Attribute("LastMigrationEnd").Remove(); });
            unmigrated.Model.Status = OptaneStatusEnum.Enabled;
            var unmigratedTab = new OptaneStatisticsViewModel(new OptaneStatisticsModel(unmigrated.SystemData, unmigrated.Model, unmigrated.Middleware));
            unmigratedTab.IsSelected = true;
            TestSystem.WaitUntil(() => unmigratedTab.AreStatisticsValid);
            unmigratedTab.IsSelected = false;
            Assert.Equal(string.Empty, unmigratedTab.LastMigration);
            Assert.StartsWith(Localization.Languages.Resources.STATISTICS_NEXT_MIGRATION, unmigratedTab.NextMigration);

            var disabled = new TestSystem();
            disabled.Model.Status = OptaneStatusEnum.Disabled;
            var disabledTab = new OptaneStatisticsViewModel(new OptaneStatisticsModel(disabled.SystemData, disabled.Model, disabled.Middleware));
            // On a disabled system the statistics count as missing even though the tab was never
            // selected.
            Assert.True(disabledTab.AreStatisticsMissing);
        }

        [Fact]
        public void PollingWaitsForTheMiddleware()
        {
            // A new MiddlewareManager serves both arguments. Asking it to poll leaves
            // IsPollingStatistics false, because polling waits for the middleware.
            var middleware = new MiddlewareManager();
            var model = new OptaneStatisticsModel(new StorageModel.SystemDataManager(middleware), new TestSystem().Model, middleware);
            model.IsPollingStatistics = true;
            Assert.False(model.IsPollingStatistics);
        }

        [Fact]
        public void AboutListsTheNoticesAndMarksUnofficialBuilds()
        {
            var assembly = new ProductAssembly { AssemblyVersion = "1.0.0.1000" };
            var about = new AboutModel(assembly);

            // Three notices: a BSD-3 one, an Apache one, and a last one with no license whose
            // version is the pinning library's.
            Assert.Equal(new[] { License.BSD3, License.Apache, null }, about.CopyrightNotices.Select(notice => notice.License));
            Assert.Equal("Hardcodet.Wpf.TaskbarNotification 1.0.8", about.CopyrightNotices[0].FullName);
            Assert.Equal(OptanePinningApiViewModel.GetPinningApiViewModel().PinningVersion.ToString(), about.CopyrightNotices[2].Version);
            Assert.StartsWith("log4net", about.CopyrightNotices[1].ComponentName);

            // Version 1.0.0.1000 counts as official, while 1.0.0.2000 and a version that cannot be
            // parsed count as unofficial.
            Assert.False(about.IsUnofficial);
            assembly.AssemblyVersion = "1.0.0.2000";
            Assert.True(about.IsUnofficial);
            assembly.AssemblyVersion = "unknown";
            Assert.True(about.IsUnofficial);
        }
    }
}
