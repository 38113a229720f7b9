/*
 * Serves the mixed case where some pairs pass validation and some do not, by holding an
 * invalid-pairs child and a valid-pairs child that are both built over the same collection.
 */
using StorageModel.Data;
using System.Collections.ObjectModel;
using System.Windows;
using OptaneUI.Optane.Models;

namespace OptaneUI.Optane.Enabling.ViewModels
{
    public class EnableOptaneAllPairsViewModel : EnableOptanePairBaseViewModel
    {

        public EnableOptaneInvalidPairsViewModel InvalidPairsViewModel { get; private set; }

        public EnableOptaneValidPairsViewModel ValidPairsViewModel { get; private set; }

        public EnableOptaneAllPairsViewModel(ObservableCollection<DiskPair> diskPairCollection, IOptaneModel model) : base(diskPairCollection)
        {
            // Both children get the same collection instance, so any refill of that list reaches
            // both; only the valid-pairs child also receives the model.
            this.InvalidPairsViewModel = new EnableOptaneInvalidPairsViewModel(diskPairCollection);
            this.ValidPairsViewModel = new EnableOptaneValidPairsViewModel(diskPairCollection, model);
        }
    }
}
