/*
 * Holds one string, add_securites_count, for data binding. Every set raises PropertyChanged with
 * that property name, even when the value has not changed, so any bound view reads it again.
 */
using System;
using System.ComponentModel;

namespace Weldalio.Widgets
{
    class DataCollectionForBinding : INotifyPropertyChanged

    {
        public event PropertyChangedEventHandler PropertyChanged;
        private string _add_securites_count;
        public string add_securites_count
        {
            get
            {
                return _add_securites_count;
            }
            set
            {
                _add_securites_count = value;
                NotifyPropertyChanged("add_securites_count");
            }
        }
        /// <summary>
        /// When no handler is subscribed the property still stores the value and raises nothing.
        /// </summary>
        private void NotifyPropertyChanged(String proname)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(proname));
            }
        }

    }
}
