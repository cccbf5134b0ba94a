/*
 * Holds the "list" array of SmartStockIndex entries; only assigning a new list raises
 * PropertyChanged, not changing its contents.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Widgets
{
    public class SmartStockIndexWebData : BaseNotifyPropertyChanged
    {
        private List<SmartStockIndex> _list;
        [JsonPropertyName("list")]
        public List<SmartStockIndex> List
        {
            get { return _list; }
            set { _list = value;RaisePropertyChanged(nameof(List)); }
        }
    }
}
