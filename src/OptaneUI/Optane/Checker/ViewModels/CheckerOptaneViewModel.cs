using System.Collections.ObjectModel;
using System.Linq;
using OptaneUI.Optane.Checker.Models.Interfaces;
using OptaneUI.Optane.Models;
using OptaneUI.Optane.ViewModels;

namespace OptaneUI.Optane.Checker.ViewModels
{
    /// <summary>
    /// CheckerOptane view model class.
    /// </summary>
    public class CheckerOptaneViewModel
        : AbstractOptaneViewModel
    {
        public CheckerOptaneViewModel(IOptaneModel model) : base(model)
        {
            // Wrapped once into the collection that CheckerControl shows, so checks added to the
            // model later do not appear here.
            CheckViewModels = new ObservableCollection<CheckViewModel>(model.CheckerModel.CheckModels
                .Select(checkModel => new CheckViewModel(checkModel)));
        }

        public ObservableCollection<CheckViewModel> CheckViewModels { get; }
    }
}
