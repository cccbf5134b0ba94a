/*
 * Holds one string, the count of securities to import, for WPF data binding. Setting
 * add_securites_count raises PropertyChanged with that property's name, so bound controls refresh.
 */
using System.ComponentModel;

namespace Module.BlockStockSetPanel
{
    class DataCollectionForBinding : INotifyPropertyChanged
    {
        /// <summary>
        /// 显示要导入的股票数量
        /// </summary>
        string _add_securites_count;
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
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Does nothing when no handler is subscribed.
        /// </summary>
        void NotifyPropertyChanged(string proname)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(proname));
            }
        }
    }

}
