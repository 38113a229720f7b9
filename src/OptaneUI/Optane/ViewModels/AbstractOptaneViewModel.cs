/*
 * Base for the Optane view models: it keeps the shared model passed at construction and inherits
 * property-change notification.
 */
using OptaneUI.Optane.Models;
using Utils;

namespace OptaneUI.Optane.ViewModels
{
    public abstract class AbstractOptaneViewModel : NotifyPropertyChanged
    {
        protected IOptaneModel Model { get; }
        
        protected AbstractOptaneViewModel(IOptaneModel model)
        {
            this.Model = model;
        }
    }
}
