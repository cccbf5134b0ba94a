/*
 * Holds one string value and raises PropertyChanged each time it is assigned, so a bound view can
 * refresh.
 */
using System;
using System.ComponentModel; //Include This Library To Bind

namespace Module.BlockStockSetPanel 
{
    class DataCollectionForBinding:INotifyPropertyChanged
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
                // This fires on every assignment, even when the new value equals the old one.
                NotifyPropertyChanged("add_securites_count");
            }
        }

        private void NotifyPropertyChanged(String proname)
        {
            // The event is null when nothing has subscribed, so skipping the call avoids a
            // NullReferenceException.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(proname));
            }
           
        }
    }
}
