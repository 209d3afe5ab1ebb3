/*
 * A base class for bindable objects. SetProperty writes a new value only when it differs from the
 * current one, runs the optional callback, and then raises PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace ZendaRa.ViewModel
{
    public class ObservableObject : INotifyPropertyChanged
    {
        /// <summary>
        /// When this is called from a property setter, CallerMemberName fills in propertyName, so
        /// listeners get the setter's own property name. It returns true only when the value
        /// changed.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName]string propertyName = "", Action onChanged = null)
        {
            // Uses the type's default equality, so reference types without an Equals override
            // compare by reference. An equal value leaves everything untouched.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }
        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Copying the handler to a local means the null check and the call see the same
            // handler list.
            var changed = PropertyChanged;
            if (changed == null)
                return;
            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
