/*
 * Tests the compatibility checker against edited system states. A state missing one support flag
 * must end on the checker screen showing only that check's message. A full set of flags must pass,
 * and a state without a valid disk pair must fail the disk pair check.
 */
using System.Linq;
using System.Xml.Linq;
using Localization.Languages;
using OptaneUI.Optane.Checker.Enums;
using OptaneUI.Optane.Checker.Models;
using OptaneUI.Optane.Checker.Models.Interfaces;
using OptaneUI.Optane.Checker.ViewModels;
using OptaneUI.Optane.ViewModels;
using StorageManager;
using System.Threading.Tasks;
using Xunit;

namespace OptaneUI.Tests
{
    public class CheckerTests
    {
        private static TestSystem WithChecks(string supportFlags)
        {
            // XmlSerializer writes a flags enum as space-separated names, so this sets the
            // volume's OptaneSupport to exactly the listed flags.
            return new TestSystem(state => state.Element("Volume").SetAttributeValue("OptaneSupport", supportFlags),
                                  system => new ICheckModel[]
                                  {
                                      new PreOsCheckModel(system.Middleware, system.SystemData),
                                      new CpuCheckModel(system.Middleware, system.SystemData),
                                      new OsCheckModel(system.Middleware, system.SystemData),
                                      new PchCheckModel(system.Middleware, system.SystemData)
                                  });
        }

        [Fact]
        public async Task StateWithoutCpuFlagShowsTheCheckerScreenWithTheCpuMessage()
        {
            // Every flag but Cpu, so the CPU check alone should fail.
            var system = WithChecks("Os Pch PreOs DataDrive");
            await system.Model.CheckerValidation();

            // The view model is built after validation, so its first screen comes from the Failed
            // checker.
            var screen = Assert.IsType<CheckerOptaneViewModel>(new MainOptaneViewModel(system.Model).CurrentViewModel);
            Assert.Equal(CheckStatus.Failed, system.Model.CheckerModel.Status);
            Assert.Equal(new[] { Resources.CPU_CHECK_FAILED_MESSAGE }, screen.CheckViewModels.Where(check => check.IsCheckVisible).Select(check => check.Message));
        }

        [Fact]
        public void ChecksPassWithEveryFlagAndWaitForTheStateBeforeIt()
        {
            var middleware = new MiddlewareManager();
            var cpuCheck = new CpuCheckModel(middleware, new StorageModel.SystemDataManager(middleware));
            // A checker over a middleware that was never initialized must stay Unknown.
            Assert.Equal(CheckStatus.Unknown, new CheckerModel(new ICheckModel[] { cpuCheck }).Status);

            var system = WithChecks("Cpu Os Pch PreOs");
            Assert.Equal(CheckStatus.Passed, system.Model.CheckerModel.Status);
        }

        [Fact]
        public void NoValidPairFailsTheDiskPairCheck()
        {
            var check = new AnyDiskPairCheckModel();
            // Removing disk 1 must leave no valid pair. A fresh state afterwards must make the
            // same check instance pass, so the check must follow later state changes.
            new TestSystem(state => state.Elements("Disk").Where(disk => (string)disk.Attribute("Id") == "1").Remove(), middleware: MiddlewareManager.Instance);
            Assert.Equal(CheckStatus.Failed, check.Status);

            new TestSystem(middleware: MiddlewareManager.Instance);
            Assert.Equal(CheckStatus.Passed, check.Status);
        }
    }
}
