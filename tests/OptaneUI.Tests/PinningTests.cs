/*
 * Exercises pinning: the file tab's folder tree, the PinItemsFinder that sums sizes and leaf
 * counts, failures while listing or pinning, the applications tab, availability that follows the
 * Optane status, and the busy indicator. Test files are zero-filled, so their sizes are exact, and
 * each test writes them into its own folder under the temp path, so paths never clash. Several
 * tests share OptaneModel.Instance and the view model from GetPinningApiViewModel, so the
 * constructor sets the shared status back to Enabled before every test. Background work is awaited
 * through TestSystem.WaitUntil or the finder's WaitForRefresh.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Intel.Optane.Pinning;
using OptaneUI.Optane.Models;
using OptaneUI.Pinning.Models;
using OptaneUI.Pinning.ViewModels;
using Utils.Enums;
using System.Threading.Tasks;
using Xunit;

namespace OptaneUI.Tests
{
    public class PinningTests
    {
        /// <summary>
        /// The folder name is a fresh GUID per instance, and xUnit makes one instance per test, so
        /// each test gets a folder of its own.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "OptaneUI.Tests", Guid.NewGuid().ToString("N"));

        public PinningTests()
        {
            OptaneModel.Instance.Status = OptaneStatusEnum.Enabled;
        }

        /// <summary>
        /// Writes size zero bytes at a path relative to _folder, creating any missing directories
        /// first, and returns the full path.
        /// </summary>
        private string NewFile(string relativePath, int size)
        {
            var path = Path.Combine(_folder, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, new byte[size]);
            return path;
        }

        [Fact]
        public void PinnedFilesShowAsTheVolumesTreeAndUnpinningAFolderRemovesWhatItHolds()
        {
            var api = OptanePinningApiViewModel.GetPinningApiViewModel();
            var first = NewFile(Path.Combine("docs", "a.txt"), 10);
            var second = NewFile(Path.Combine("docs", "b.txt"), 20);
            var other = Path.GetDirectoryName(NewFile(Path.Combine("other", "c.txt"), 30));
            // Two single files and one whole folder are pinned. The tree therefore holds a folder
            // pinned as a single item next to a folder whose files were pinned separately.
            api.Api.PinFilesDirectories(new[] { first, second, other });

            // Up before any folder is shown, while pinning is unavailable, changes nothing.
            OptaneModel.Instance.Status = OptaneStatusEnum.Disabled;
            var tab = new OptanePinningFileViewModel(api, null);
            tab.ParentFolderCommand.Execute(null);
            Assert.Equal(string.Empty, tab.CurrentFolder);

            OptaneModel.Instance.Status = OptaneStatusEnum.Enabled;
            // Once pinning is available, the tab shows the volume root, upper-cased.
            Assert.Equal(api.OptaneVolumePath.ToUpper(), tab.CurrentFolder);
            // Enters, by name, each folder between the volume root and _folder. Single fails if a
            // level is missing or appears twice.
            foreach (var folder in _folder.Substring(api.OptaneVolumePath.Length).Split(Path.DirectorySeparatorChar))
            {
                tab.EnterFolder(tab.PinnedItems.Single(item => item.Name == folder));
            }
            Assert.Equal(new[] { "docs", "other" }, tab.PinnedItems.Select(item => item.Name).OrderBy(name => name));

            tab.EnterFolder(tab.PinnedItems.Single(item => item.Name == "docs"));
            Assert.Equal(new[] { "a.txt", "b.txt" }, tab.PinnedItems.Select(item => item.Name).OrderBy(name => name));

            // Go back up to _folder, then unpin the whole docs folder. The command runs under the
            // busy indicator, so the test waits for it to clear.
            tab.ParentFolderCommand.Execute(null);
            tab.UnpinItemCommand.Execute(tab.PinnedItems.Where(item => item.Name == "docs").ToList());
            TestSystem.WaitUntil(() => !tab.BusyIndicator.IsBusy);
            Assert.Equal(new[] { "other" }, tab.PinnedItems.Select(item => item.Name));
            // Only the folder pin is left among this test's paths. Filtering on _folder ignores
            // other pins on the volume.
            Assert.Equal(new[] { other }, api.Api.GetPinnedFilesDirectories().Select(file => file.Name).Where(name => name.StartsWith(_folder)));
        }

        [Fact]
        public void TheFinderSumsSizesAndLeavesAndReportsItsProgress()
        {
            var api = new PinningApi();
            // 10 + 20 + 5 gives 35 bytes in three leaves, and folder x holds 10 + 20 = 30.
            api.PinFilesDirectories(new[] { NewFile(Path.Combine("x", "a"), 10), NewFile(Path.Combine("x", "b"), 20), NewFile(Path.Combine("y", "z", "c"), 5) });
            var progress = new List<ProgressUpdatedEventArgs>();
            var finder = new PinItemsFinder();
            // The handler locks the list because progress may be raised away from the test thread
            // while the refresh runs.
            finder.ProgressOfRefreshUpdated += (sender, e) => { lock (progress) progress.Add(e); };

            finder.Refresh(api.GetPinnedFilesDirectories(), api.OptaneVolumePath);
            finder.WaitForRefresh();

            var folder = finder.RootItem.GetChildByPath(_folder, true);
            Assert.Equal(35, folder.Size);
            Assert.Equal(3, folder.LeavesCount);
            Assert.Equal(30, folder.GetChildByPath(Path.Combine(_folder, "x")).Size);
            // Partially pinned because _folder itself was never pinned, only files below it.
            Assert.Equal(PinState.PartiallyPinned, folder.PinState);
            // A path with no node resolves to its nearest existing ancestor, here _folder.
            Assert.Equal(folder, finder.RootItem.GetBestMatchingChild(Path.Combine(_folder, "missing")));
            Assert.Equal(100, finder.ProgressOfRefresh);
            Assert.False(finder.InProgress);
            // Progress never goes backwards: the values as reported equal the same values sorted.
            Assert.Equal(progress.Select(e => e.Progress).OrderBy(p => p), progress.Select(e => e.Progress));

            // A second refresh starts its progress over.
            progress.Clear();
            finder.Refresh(api.GetPinnedFilesDirectories(), api.OptaneVolumePath);
            finder.WaitForRefresh();
            Assert.Contains(progress, e => e.Progress > 0 && e.Progress < 100);
        }

        /// <summary>
        /// A listing that yields one real file and then throws, while estimating two items, so the
        /// enumeration fails partway through.
        /// </summary>
        private class ListingThatFailsAfterOneFile : IPinnedFilesCollection
        {
            public string File;
            public int EstimatedCount => 2;
            public IEnumerator<PinFile> GetEnumerator()
            {
                yield return new PinFile(File);
                throw new IOException("The pinning service stopped answering.");
            }
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        }

        [Fact]
        public void AFailedListingIsReportedAndTheNextRefreshStillRuns()
        {
            var api = new PinningApi();
            var file = NewFile("a", 10);
            var finder = new PinItemsFinder();

            finder.Refresh(new ListingThatFailsAfterOneFile { File = file }, api.OptaneVolumePath);
            // The IOException reaches the caller of WaitForRefresh wrapped in an
            // AggregateException.
            Assert.Throws<AggregateException>(() => finder.WaitForRefresh());

            // The same finder is reused after the failure. Reading back 10 bytes shows that the
            // new refresh ran to the end.
            api.PinFilesDirectories(new[] { file });
            finder.Refresh(api.GetPinnedFilesDirectories(), api.OptaneVolumePath);
            finder.WaitForRefresh();
            Assert.Equal(10, finder.RootItem.GetChildByPath(file, true).Size);
        }

        [Fact]
        public void PinningThatFailsForOnePathStillPinsTheRest()
        {
            var api = new PinningApi();
            var file = NewFile("kept", 1);
            // One missing path makes the call throw PinException with E_PIN_FILE_NOT_FOUND, yet
            // the existing file ahead of it is still pinned.
            var error = Assert.Throws<PinException>(() => api.PinFilesDirectories(new[] { file, Path.Combine(_folder, "missing") }));
            Assert.Equal(PinError.E_PIN_FILE_NOT_FOUND, error.InternalError);
            Assert.Equal(new[] { file }, api.GetPinnedFilesDirectories().Select(pinned => pinned.Name));
        }

        [Fact]
        public async Task ApplicationsArePinnedListedAndUnpinned()
        {
            var api = OptanePinningApiViewModel.GetPinningApiViewModel();
            var application = NewFile("tool.exe", 1);
            api.Api.PinApplication(application);

            var tab = new OptanePinningAppViewModel();
            // The tab fills its list in the background, so the test waits until the newly pinned
            // tool appears.
            TestSystem.WaitUntil(() => !tab.ApplicationListEmpty && tab.Applications.Any(app => app.ExePath == application));
            // The refresh clears the selection last, just after it fills the list.
            await Task.Delay(200);

            // Unpinning acts on the selected application. The wait then requires the tool to be
            // gone and the selection to be cleared.
            tab.SelectedApplication = tab.Applications.Single(app => app.ExePath == application);
            tab.UnpinAppCommand.Execute(null);
            TestSystem.WaitUntil(() => tab.Applications.All(app => app.ExePath != application) && tab.SelectedApplication == null);
            Assert.DoesNotContain(application, api.Api.GetPinnedApplications().Select(app => app.Path));
        }

        [Fact]
        public async Task PinningIsAvailableOnlyWhileOptaneIsEnabled()
        {
            var system = new TestSystem();
            // The status model follows system.Model, and every availability change is recorded.
            var status = new PinningStatusModel(system.Model, new PinningApi());
            var changes = new List<PinningAvailabilityState>();
            status.AvailabilityChanged += (sender, state) => changes.Add(state);

            system.Model.PrepareEnabling(0, 1);
            await system.Model.EnableOptane();
            system.Model.Reboot();

            // Enabling gives OperationInProgress during the work, OptaneDisabled while the restart
            // is pending, and Active after Reboot.
            Assert.Equal(new[] { PinningAvailabilityState.OperationInProgress, PinningAvailabilityState.OptaneDisabled, PinningAvailabilityState.Active }, changes.ToArray());
        }

        [Fact]
        public async Task TheBusyIndicatorRefusesASecondAction()
        {
            var busy = new BusyIndicatorViewModel();
            var release = new System.Threading.ManualResetEventSlim();
            // The first action blocks on the event, which keeps the indicator busy.
            var first = busy.RunActionAsync(() => release.Wait());

            // A second action started while busy makes RunActionAsync return false.
            Assert.False(await busy.RunActionAsync(() => { }));
            release.Set();
            Assert.True(await first);
            // Once the first action ends it reports true and the indicator is available again.
            Assert.True(busy.IsAvailable);
        }
    }
}
