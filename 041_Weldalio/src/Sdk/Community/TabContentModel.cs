/*
 * Holds the data for one community tab: a plain model with a URL and title, and a view model that
 * wraps a private model and raises PropertyChanged on each property set.
 */
using System.ComponentModel;

namespace Weldalio.Sdk.Community
{
    /// <summary>
    /// Raises no change notifications, so editing Url or Title of an item already in a bound list
    /// does not refresh its bindings.
    /// </summary>
    public class TabContentModel
    {
        public string Url { get; set; }

        public string Title { get; set; }
    }

    public class TabContentViewModel : INotifyPropertyChanged
    {
        private TabContentModel _tabContentModel = new TabContentModel();

        public event PropertyChangedEventHandler PropertyChanged;

        public string Url
        {
            get { return _tabContentModel.Url; }
            set
            {
                _tabContentModel.Url = value;
                //触发通知
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Url"));
            }
        }

        public string Title
        {
            get { return _tabContentModel.Title; }
            set
            {
                _tabContentModel.Title = value;
                //触发通知
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Title"));
            }
        }
    }
}
