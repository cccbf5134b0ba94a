/*
 * Extends DataTable with a PropertyChanged event for bindings; nothing in the class raises it, so
 * callers must invoke OnPropertyChanged themselves, and with no subscribers the call does nothing.
 */
using System;
using System.Data;
using System.ComponentModel;

namespace Weldalio.Widgets
{
    [Serializable]
    public class WeldalioDataTable : System.Data.DataTable, INotifyPropertyChanged
    {
        public WeldalioDataTable()
        {

        }
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
