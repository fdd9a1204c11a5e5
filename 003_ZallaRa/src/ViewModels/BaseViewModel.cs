using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZallaRa.ViewModels
{
    /// <summary>
    /// Change notification for the view models, and a command that opens the route given as its
    /// parameter.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        private ICommand _navigateCommand;

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand NavigateCommand => _navigateCommand ?? (_navigateCommand = new Command<string>(async route => await SharedGlobal.Navigate(route)));

        /// <summary>
        /// Stores the value and raises PropertyChanged, then runs onChanged; an equal value changes
        /// nothing and returns false.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, Action onChanged = null, [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            OnPropertyChanged(propertyName);
            onChanged?.Invoke();
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
