using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using VelleVan.Consts;

namespace SiCommonGUI.ViewModel
{
    /// <summary>
    /// Change notification for the view models: a property raises PropertyChanged only when its
    /// value really changes. The Take* helpers carry the record rules of an Update: a flag left
    /// null and a string left null or SiSStringTemplates.GetIgnore() keep the current value.
    /// </summary>
    public class SiCViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetProperty<TValue>(ref TValue field, TValue value, bool notify = true, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<TValue>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            if (notify)
            {
                OnPropertyChanged(propertyName);
            }
            return true;
        }

        protected void TakeFlag(ref bool field, bool? value, bool notify, string propertyName)
        {
            if (value.HasValue)
            {
                SetProperty(ref field, value.Value, notify, propertyName);
            }
        }

        protected void TakeString(ref string field, string value, bool notify, string propertyName)
        {
            if (value != null && value != SiSStringTemplates.GetIgnore())
            {
                SetProperty(ref field, value, notify, propertyName);
            }
        }
    }
}
