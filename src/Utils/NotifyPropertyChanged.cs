using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Utils
{
    /// <summary>
    /// Base class of the view models: raises PropertyChanged for the caller's property by default.
    /// </summary>
    public abstract class NotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
