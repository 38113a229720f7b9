using Utils;

namespace OptaneUI.BaseClasses
{
    /// <summary>
    /// A tab of the main window: its header and whether it is the selected one.
    /// </summary>
    public abstract class AbstractTabViewModel : NotifyPropertyChanged
    {
        private bool _isSelected;

        public abstract string Title { get; }

        public virtual bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged();
            }
        }
    }
}
