/*
 * Base class for the models. OnPropertyChanged raises PropertyChanged with the given name and does
 * nothing when no handler is attached.
 */
using System.ComponentModel;

namespace VELTATIA.model
{
    public class ModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }
    }
}
