using System.Collections.Generic;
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
            // Wrapped once and materialised with ToList, so checks added to the model later do not
            // appear here.
            CheckViewModels = model.CheckerModel.CheckModels
                .Select(checkModel => new CheckViewModel(checkModel))
                .ToList();
        }

        public IEnumerable<CheckViewModel> CheckViewModels { get; }
    }
}
