/*
 * Declares the view-model contract: property change notification, Init with an argument, and
 * appearing and disappearing hooks.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace ESAnywhere.MVVM
{
    public interface IViewModel : INotifyPropertyChanged
    {
        void Init(object args);
        void OnAppearing();
        void OnDisappearing();
    }
}
