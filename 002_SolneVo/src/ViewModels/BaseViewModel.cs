/*
 * Base for view models: it provides a Navigation slot, an overridable async Initialize, and
 * property change notification that fires only when a value actually changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Obvatra.WebApiIntefacesApp.V2;
using Obvatra.WebApiIntefacesApp.V2.Res;
using Xamarin.Forms;

namespace SolneVo.ViewModels
{
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        public INavigation Navigation { get; set; }

        internal virtual Task Initialize(params object[] args)
        {
            return Task.FromResult(0);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged == null) return;
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void SetObservableProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
        {
            // Equal values return early, so setting a property to its current value raises no
            // PropertyChanged; CallerMemberName supplies the property name.
            if (EqualityComparer<T>.Default.Equals(field, value)) return;

            field = value;
            OnPropertyChanged(propertyName);
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
