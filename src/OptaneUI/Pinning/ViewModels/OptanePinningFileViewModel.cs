using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Intel.Optane.Pinning;
using Localization.Languages;
using Microsoft.Win32;
using OptaneUI.BaseClasses;
using OptaneUI.Pinning.Models;
using OptaneUI.Pinning.Views;
using Utils;
using Utils.Logging;
using WpfResources.Utils;
using MessageBox = System.Windows.MessageBox;

namespace OptaneUI.Pinning.ViewModels
{
    /// <summary>
    /// Tab view model that shows pinned items as a browsable folder tree rooted at the finder's
    /// root item; the list always shows the children of the current directory item.
    /// </summary>
    public class OptanePinningFileViewModel : AbstractTabViewModel
    {
        #region Private field members

        private FileSystemItem _currentDirectoryItem;
        /// <summary>
        /// Holds the directory shown before a refresh so the view can return to the closest
        /// surviving folder once the finder's tree is rebuilt.
        /// </summary>
        private NormalizedPath _lastShowedDirectoryItemPath;

        private readonly IPinItemsFinder _fileFinder;
        private string                   _busyMessage;

        #endregion

        #region Public overrides

        public override string Title => Resources.PINNING_FILE_TAB_TITLE;
        public char IconText => '\0';

        #endregion

        #region UI Commands

        public ICommand UnpinItemCommand { get; private set; }
        public ICommand RefreshFilesCommand { get; private set; }
        public ICommand ParentFolderCommand { get; private set; }
        public ICommand PinFilesCommand { get; private set; }
        public ICommand PinFolderCommand { get; private set; }

        #endregion

        #region Mutable ViewModel properties

        /// <summary>
        /// Pinning API ViewModel that is used to retrieve the strongly wrapped Optane Pinning API.
        /// </summary>
        public OptanePinningApiViewModel ApiModel { get; }

        public BusyIndicatorViewModel BusyIndicator { get; private set; } = new BusyIndicatorViewModel();

        /// <summary>
        /// List of all pinned items to be shown in pinning tab.
        /// </summary>
        public ObservableCollection<PinItemViewModel> PinnedItems
        {
            get { return _pinnedItems; }
            private set
            {
                _pinnedItems = value;
                OnPropertyChanged(nameof(PinnedItems));
            }
        }

        /// <summary>
        /// Refreshes the pinned items whenever the tab gets selected.
        /// </summary>
        public override bool IsSelected
        {
            get { return base.IsSelected; }
            set
            {
                // The base value is set first so the tab counts as selected before the refresh
                // starts; only selecting refreshes, deselecting leaves the list as it is.
                base.IsSelected = value;
                if (value)
                {
                    RefreshCommandHandler();
                }
            }
        }

        /// <summary>
        /// Controls visibility of a "no-items-pinned overlay" shown on top of PinnedItems list server.
        /// </summary>
        public bool PinnedItemsAreEmpty
        {
            get { return _pinnedItemsAreEmpty; }
            set
            {
                if (value == _pinnedItemsAreEmpty)
                {
                    return;
                }
                _pinnedItemsAreEmpty = value;
                OnPropertyChanged(nameof(PinnedItemsAreEmpty));
            }
        }

        /// <summary>
        /// A reason why the <see cref="PinnedItems"/> are empty. 
        /// Can stay empty if <see cref="PinnedItemsAreEmpty"/> is <value>False</value>.
        /// Will be overwritten by the latest reason if pinning is re-triggered.
        /// </summary>
        public string PinnedItemsEmptyReason
        {
            get { return _pinnedItemsEmptyReason; }
            set
            {
                _pinnedItemsEmptyReason = value;
                OnPropertyChanged(nameof(PinnedItemsEmptyReason));
            }
        }

        /// <summary>
        /// The selected item from <see cref="PinnedItems"/> or null if no item is selected.
        /// </summary>
        public PinItemViewModel SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // Skipping equal values avoids raising change events for the unpin button state
                // when the selection is reassigned to the same item.
                if (Equals(value, _selectedItem))
                {
                    return;
                }
                _selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
                OnPropertyChanged(nameof(UnpinButtonEnabled));
            }
        }

        public string BusyMessage
        {
            get { return _busyMessage; }
            private set
            {
                if (value == _busyMessage)
                {
                    return;
                }
                _busyMessage = value;
                OnPropertyChanged(nameof(BusyMessage));
            }
        }

        #endregion

        #region Calculated ViewModel properties

        private FileSystemItem CurrentDirectoryItem
        {
            get { return _currentDirectoryItem; }
            set
            {
                // A null value is ignored, so a failed best-match lookup or a parent call at the
                // root keeps the current folder instead of clearing the view.
                if (value == null)
                {
                    return;
                }

                // The select item goes away if the view changes (it might not
                // even be selected when the user goes into a directory!)
                _currentDirectoryItem = value;
                // The list is rebuilt from the new folder's children before change events are
                // raised, so bindings read the new folder and list together.
                UpdatePinnedItems(_currentDirectoryItem.GetChildItems());

                // Update calculated properties
                OnPropertyChanged(nameof(CurrentFolder));
                OnPropertyChanged(nameof(UnpinButtonEnabled));
            }
        }
        public string CurrentFolder => CurrentDirectoryItem?.FullPath.ToString() ?? string.Empty;
        /// <summary>
        /// Unpin is enabled only while something is selected and the busy indicator reports it is
        /// available, so unpinning cannot start during another busy action.
        /// </summary>
        public bool UnpinButtonEnabled => SelectedItem != null && BusyIndicator.IsAvailable;

        #endregion

        #region Private ViewModel fields

        private bool                                 _pinnedItemsAreEmpty = true;
        private string                               _pinnedItemsEmptyReason = Resources.PINNING_NO_FILES_PINNED;
        private ObservableCollection<PinItemViewModel> _pinnedItems        = new ObservableCollection<PinItemViewModel>();
        private PinItemViewModel                       _selectedItem;

        #endregion

        #region Constructors

        /// <summary>
        /// Parameterless constructor for design time and XAML; nulls make the other constructor
        /// fall back to the shared API view model and the factory finder.
        /// </summary>
        public OptanePinningFileViewModel() : this(null, null) { }

        public OptanePinningFileViewModel(OptanePinningApiViewModel apiVm, IPinItemsFinder fileFinder)
        {
            // Setup viewmodels used to hook into api
            ApiModel = apiVm ?? OptanePinningApiViewModel.GetPinningApiViewModel();
            _fileFinder = fileFinder ?? PinItemsFinderFactory.GetInstance();
            // Refreshing when the API becomes available again picks up pins changed by another
            // application while the API was down.
            ApiModel.ApiStatusChanged += isAvailable =>
            {
                if (isAvailable)
                {
                    // Pinned files may have changed by another app change this
                    // App and reload our state.
                    RefreshFiles();
                }
            };

            UnpinItemCommand    = new RelayCommand(UnpinCommandHandler);
            RefreshFilesCommand = new RelayCommand(RefreshCommandHandler);
            // Going up at the root, or with no folder shown, assigns null, which the setter ignores.
            ParentFolderCommand = new RelayCommand(_ => CurrentDirectoryItem = CurrentDirectoryItem?.Parent);
            PinFilesCommand     = new RelayCommand(PinFilesCommandHandler);
            PinFolderCommand    = new RelayCommand(PinFoldersCommandHandler);

            // Finally hook into changes in busy state
            BusyIndicator.StateChanged += newState => OnPropertyChanged(nameof(UnpinButtonEnabled));

            // The first load runs synchronously in the constructor and is skipped if pinning is
            // not yet available; the status event covers that case later.
            RefreshFiles();
        }

        #endregion

        #region ViewModel support methods (unrelated to UI commands)

        public void EnterFolder(PinItemViewModel item)
        {
            if (item == null) return;

            // Only children of the current directory are looked up, so items from another folder
            // or files are ignored.
            FileSystemItem child = CurrentDirectoryItem.GetChildByPath(item.FullPath);
            if (child != null && child.IsDirectory)
            {
                CurrentDirectoryItem = child;
            }
        }

        #endregion

        #region Private methods

        private async void RefreshCommandHandler()
        {
            await BusyIndicator.RunActionAsync(() =>
            {
                BusyMessage = Resources.PINNING_BUSY_MSG_REFRESH;
                RefreshFiles();
            });
        }

        /// <summary>
        /// While pinning is unavailable this returns with no change; the status change handler
        /// refreshes once it becomes available.
        /// </summary>
        private void RefreshFiles(string fullPath = null)
        {

            // If api is not available then skip refresh - when api will become available again then there will be a refresh.
            if (!ApiModel.IsPinningAvailable)
            {
                return;
            }

            try
            {
                // Get list of pinned files that we know if they can be read
                IPinnedFilesCollection pinnedFiles = ApiModel.Api?.GetPinnedFilesDirectories();
                // An empty or missing collection marks the view empty and clears the selection,
                // but the finder still refreshes so the tree matches the empty set.
                if (pinnedFiles == null || pinnedFiles.EstimatedCount == 0)
                {
                    PinnedItemsAreEmpty = true;
                    PinnedItemsEmptyReason = Resources.PINNING_NO_FILES_PINNED;
                    SelectedItem = null;
                }

                // Find previously the selected directory to match it from the new set
                _lastShowedDirectoryItemPath = CurrentDirectoryItem?.FullPath;

                // Initial async refresh sets the pinned files to be found
                _fileFinder.Refresh(pinnedFiles, ApiModel.OptaneVolumePath);
                // Waiting here keeps refresh synchronous for callers that act on the new tree
                // right after, such as restoring the shown folder.
                _fileFinder.WaitForRefresh();

                // If valid last shown directory is detected then find it.
                CurrentDirectoryItem = _lastShowedDirectoryItemPath != null
                    ? _fileFinder.RootItem?.GetBestMatchingChild(_lastShowedDirectoryItemPath)
                    : _fileFinder.RootItem;
            }
            catch (PinException e)
            {
                PinnedItemsAreEmpty    = true;
                PinnedItemsEmptyReason = Resources.PINNING_FILE_REFRESH_ERROR;
                Log4NetMediator.Logger.Error($"Error getting pinned files. ({e.InternalError})", e);
                // Only PinException is caught here; other exceptions reach the caller.
                ApiModel.NotifyPinningError(e.InternalError);
            }
        }

        private async void UnpinCommandHandler(object data)
        {
            // The command parameter is the list of selected items; a non-list parameter or one
            // with no pin items does nothing.
            var items = (data as System.Collections.IList)?.OfType<PinItemViewModel>().ToList();
            if (items == null || items.Count == 0)
            {
                return;
            }

            await BusyIndicator.RunActionAsync(() =>
            {
                BusyMessage = Resources.PINNING_BUSY_MSG_UNPIN;
                UnpinSelectedItem(items);
            });
        }

        private async void PinFoldersCommandHandler()
        {
            using var folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            folderDialog.ShowNewFolderButton = false;
            folderDialog.RootFolder = Environment.SpecialFolder.MyComputer;
            if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    await BusyIndicator.RunActionAsync(() =>
                    {
                        BusyMessage = Resources.PINNING_BUSY_MSG_REFRESH;
                        // The chosen folder path goes through ResolveLnk before pinning, so
                        // shortcuts are resolved to the paths they refer to.
                        ApiModel.Api.PinFilesDirectories(new[]
                                                         {
                                                             NormalizedPath.ResolveLnk(folderDialog.SelectedPath)
                                                         });
                        // Refresh comes after pinning so the new item appears, then migration is
                        // triggered with its errors ignored so a failed migration does not undo
                        // the pin.
                        RefreshFiles();
                        ApiModel.TriggerMigrationIgnoreError();
                    });
                }
                catch (PinException e)
                {
                    Log4NetMediator.Logger.Warn("Failed to pin folder", e);
                    ApiModel.NotifyPinningError(e.InternalError);
                }
            }
        }

        private async void PinFilesCommandHandler()
        {
            var openDialog = new OpenFileDialog
            {
                Multiselect = true,
                Title = Resources.PINNING_PIN_FILE_BUTTON
            };

            if (openDialog.ShowDialog() == true)
            {
                try
                {
                    await BusyIndicator.RunActionAsync(() =>
                    {
                        // The sequence is lazy; paths are resolved when the API enumerates them
                        // inside the busy action.
                        var files = openDialog.FileNames.Select(x => NormalizedPath.ResolveLnk(x));
                        ApiModel.Api.PinFilesDirectories(files);
                        RefreshFiles();
                        ApiModel.TriggerMigrationIgnoreError();
                    });
                }
                catch (PinException exception)
                {
                    Log4NetMediator.Logger.Warn("Failed to pin application", exception);
                    ApiModel.NotifyPinningError(exception.InternalError);
                }
            }
        }

        private void UnpinSelectedItem(IList<PinItemViewModel> items)
        {
            if (items == null)
            {
                return;
            }

            // A list of unpinned items (in case we get an exception and one is partially unpinned)
            List<string> unpinnedItems = null;

            try
            {
                // take snapshot of the items we wish to unpin
                unpinnedItems = new List<string>(items.Select(x => x.FullPath));
                foreach (var item in items)
                {
                    if (item.IsDirectory)
                    {
                        // Only folders that are children of the current directory are expanded; a
                        // folder not found there gives null and the recursive helper throws.
                        FileSystemItem folder = CurrentDirectoryItem.GetChildByPath(item.FullPath);
                        unpinnedItems.AddRange(GetPinnedItemsInFolder(folder));
                    }
                }

                ApiModel.Api.UnpinFilesDirectories(unpinnedItems);
                SelectedItem = null;
            }
            catch (PinException e) when(e.InternalError == PinError.E_PIN_FILE_NOT_FOUND)
            {
                // An item to unpin cannot be found - notify user
                var message = new StringBuilder();
                // A missing item is only logged as a warning, without notifying the pinning error
                // handler, unlike other pin failures.
                message.AppendLine($"Unpinning following items failed ({e.InternalError}):");
                foreach (var item in items)
                {
                    message.AppendLine("    " + item.FullPath);
                }
                Log4NetMediator.Logger.Warn(message, e);
            }
            catch (PinException e)
            {
                var message = new StringBuilder();
                message.AppendLine($"Unpinning following items failed ({e.InternalError}):");
                foreach (var item in items)
                {
                    message.AppendLine("    " + item.FullPath);
                }
                Log4NetMediator.Logger.Error(message, e);
                ApiModel.NotifyPinningError(e.InternalError);
            }
            finally
            {
                //  Manually call to refresh GUI after unpinning an item.
                if (unpinnedItems != null && unpinnedItems.Count > 0)
                {
                    RefreshFiles();
                }
            }
        }

        /// <summary>
        /// Returns the full paths of every descendant depth first, children before their own
        /// subtrees; a folder with no children gives an empty list.
        /// </summary>
        private IList<string> GetPinnedItemsInFolder(FileSystemItem folder)
        {
            List<FileSystemItem> items = folder.GetChildItems();

            // Get all filenames
            var fileNames = new List<string>(items.Select(x => x.FullPath.ToString()));

            // Add all directory contents too
            foreach (var item in items)
            {
                if (item.IsDirectory)
                {
                    fileNames.AddRange(GetPinnedItemsInFolder(item));
                }
            }

            return fileNames;
        }

        private void UpdatePinnedItems(List<FileSystemItem> fsItems)
        {
            // If there are no items in this directory, make note of that, so we can show an appropriate message in the UI
            if (fsItems.Count == 0)
            {
                // The old PinnedItems collection is left in place; only the empty flag and reason
                // change, and the overlay covers the list.
                PinnedItemsAreEmpty = true;
                PinnedItemsEmptyReason = Resources.PINNING_NO_FILES_PINNED;
                return;
            }

            // Setup a new observable collection
            var newPinnedItems = new ObservableCollection<PinItemViewModel>();

            // Go through collection, replacing empty parent items with pinned items
            foreach (var item in fsItems)
            {
                AddPinItemToCurrentFolder(newPinnedItems, item);
            }

            // Set pinnedItems (will trigger UI update)
            PinnedItems = newPinnedItems;

            // Set pinnedItemsAreEmpty to false, so now the table will be shown
            PinnedItemsAreEmpty = false;
        }

        // Utility method to add a pin item to current folder that is being used to view the pinned items.
        private void AddPinItemToCurrentFolder(IList<PinItemViewModel> itemList, FileSystemItem item)
        {
            // Create new pinned item view model
            var pinItemViewModel = new PinItemViewModel(item.FullPath);

            itemList.Add(pinItemViewModel);
        }

        #endregion
    }
}
