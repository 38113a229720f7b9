/*
 * Shows only the pairs that fail validation, through a CollectionViewSource over the shared
 * collection that filters out valid pairs and groups the rest by their FastDisk, so each fast disk
 * heads its own group.
 */
using StorageModel.Data;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Data;

namespace OptaneUI.Optane.Enabling.ViewModels
{
    public class EnableOptaneInvalidPairsViewModel : EnableOptanePairBaseViewModel
    {
        public CollectionViewSource InvalidDiskPairs { get; } = new CollectionViewSource();

        public EnableOptaneInvalidPairsViewModel(ObservableCollection<DiskPair> diskPairCollection) : base(diskPairCollection)
        {
            InvalidDiskPairs.Source = this.DiskPairsCollection;
            InvalidDiskPairs.Filter += InvalidDiskPairs_Filter;
            // Clearing first leaves exactly one grouping level, by FastDisk.
            InvalidDiskPairs.GroupDescriptions.Clear();
            InvalidDiskPairs.GroupDescriptions.Add(new PropertyGroupDescription(nameof(DiskPair.FastDisk)));
        }

        /// <summary>
        /// Virtual so a subclass can change which pairs are shown; the cast assumes every source
        /// item is a DiskPair.
        /// </summary>
        protected virtual void InvalidDiskPairs_Filter(object sender, FilterEventArgs e)
        {
            var diskPair = e.Item as DiskPair;

            e.Accepted = !diskPair.IsValid;
        }
    }
}
