/*
 * Gives view models change notification. SetField writes a new value into a backing field and
 * raises PropertyChanged with the caller's property name, but only when the value differs, and
 * returns whether it did. The double overload treats values within a tolerance as equal.
 * OnPropertyChanged can also be called directly to announce dependent properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace NORDATIX
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged when a property's backing field changes.
    /// </summary>
    public abstract class PropertyChangedViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected bool SetField(ref double field, double value, double tolerance, [CallerMemberName] string propertyName = null)
        {
            // Values within the tolerance count as unchanged. Example: field 1.0, value 1.0005,
            // tolerance 0.001 gives a difference of 0.0005, so nothing is written or raised and
            // false is returned.
            if (Math.Abs(field - value) <= tolerance)
            {
                return false;
            }
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
