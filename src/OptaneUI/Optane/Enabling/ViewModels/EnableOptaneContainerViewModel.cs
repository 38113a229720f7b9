/*
 * Keeps a filtered list of disk pairs in step with the model and chooses which enabling view model
 * to show for it. The constructor and every DisksChanged event call RefreshData, which rebuilds
 * the list from Model.DiskPairs and then replaces CurrentEanblingViewModel, raising a change
 * notification so a bound view can swap content. The same collection instance is cleared and
 * refilled each time rather than replaced, so view models built earlier still point at the current
 * list.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using OptaneUI.Optane.Models;
using OptaneUI.Optane.ViewModels;
using StorageModel.Data;

namespace OptaneUI.Optane.Enabling.ViewModels
{
    public class EnableOptaneContainerViewModel : AbstractOptaneViewModel
    {
        private EnableOptanePairBaseViewModel _currentEanblingViewModel;
        public EnableOptanePairBaseViewModel CurrentEanblingViewModel
        {
            get { return this._currentEanblingViewModel; }
            private set
            {
                this._currentEanblingViewModel = value;
                this.OnPropertyChanged(nameof(CurrentEanblingViewModel));
            }
        }
        private ObservableCollection<DiskPair> DiskPairsCollection = new ObservableCollection<DiskPair>();

        public EnableOptaneContainerViewModel(IOptaneModel model) : base(model)
        {
            RefreshData();
            Model.DisksChanged += OnDiskChanged;
        }

        private void RefreshData()
        {
            // Invoke runs the rebuild on the UI dispatcher thread whichever thread raised
            // DisksChanged, and blocks the caller until it finishes, so the collection and the
            // notification change on the thread WPF bindings need.
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.RefreshDiskPairCollection();
                this.CurrentEanblingViewModel = this.GetCurrentEnablingViewModel();
            });
        }

        private void OnDiskChanged(object sender, EventArgs e)
        {
            RefreshData();
        }

        private void RefreshDiskPairCollection()
        {
            this.DiskPairsCollection.Clear();
            foreach (var diskPair in this.Model.DiskPairs)
            {
                // A pair is kept only if its fast disk is an Optane memory disk and its slow disk
                // is not.
                if (diskPair.FastDisk.IsOptaneMemoryDisk && !diskPair.SlowDisk.IsOptaneMemoryDisk )
                {
                    this.DiskPairsCollection.Add(diskPair);
                }
            }
        }

        /// <summary>
        /// All returns true on an empty list, so no pairs selects the valid-pairs view model; two
        /// valid pairs and one invalid pair fail both checks and select the all-pairs view model.
        /// </summary>
        private EnableOptanePairBaseViewModel GetCurrentEnablingViewModel()
        {
            if (this.DiskPairsCollection.All(dp => dp.IsValid))
            {
                return new EnableOptaneValidPairsViewModel(this.DiskPairsCollection, this.Model);
            }
            else if (this.DiskPairsCollection.All(dp => !dp.IsValid))
            {
                return new EnableOptaneInvalidPairsViewModel(this.DiskPairsCollection);
            }
            else
            {
                return new EnableOptaneAllPairsViewModel(this.DiskPairsCollection, this.Model);
            }
        }
    }
}
