using System.Collections.Generic;
using System.ComponentModel;

namespace ESAnywhere.MVVM
{
    /// <summary>
    /// Base of the view models: SetProperty stores a value and tells the bindings it changed.
    /// </summary>
    public class ViewModel : IViewModel
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void Init(object args)
        {
        }

        public virtual void OnAppearing()
        {
        }

        public virtual void OnDisappearing()
        {
        }

        protected bool SetProperty<T>(ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}
