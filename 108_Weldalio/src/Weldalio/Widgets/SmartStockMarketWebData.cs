/*
 * Holds the "list" array of SmartStockMarket entries; replacing the list raises PropertyChanged,
 * while edits to the existing list do not.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Widgets
{
    public class SmartStockMarketWebData : BaseNotifyPropertyChanged
    {
        private List<SmartStockMarket> _list;
        [JsonPropertyName("list")]
        public List<SmartStockMarket> List
        {
            get { return _list; }
            set { _list = value;RaisePropertyChanged(nameof(List)); }
        }
    }
}
