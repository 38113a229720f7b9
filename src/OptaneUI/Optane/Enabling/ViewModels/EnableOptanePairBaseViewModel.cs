/*
 * Holds the disk-pair collection that every enabling view model works from; subclasses read it,
 * and it is set only in the constructor.
 */
using System.Collections.ObjectModel;
using StorageModel.Data;

namespace OptaneUI.Optane.Enabling.ViewModels
{
    public abstract class EnableOptanePairBaseViewModel
    {
        protected ObservableCollection<DiskPair> DiskPairsCollection { get; private set; }

        protected EnableOptanePairBaseViewModel(ObservableCollection<DiskPair> diskPairCollection)
        {
            this.DiskPairsCollection = diskPairCollection;
        }
    }
}
