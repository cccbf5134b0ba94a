/*
 * Selectable index entry read from JSON, with an IsChecked flag kept out of serialization.
 */
using System;
using System.Text.Json.Serialization;

namespace Weldalio.Widgets
{
    public class SmartStockIndex : BaseNotifyPropertyChanged
    {
        private string _index;
        [JsonPropertyName("index")]
        public string Index
        {
            get { return _index; }
            set
            {
                _index = value;
                // The property name is passed as a string literal rather than nameof, so renaming
                // Index or IsChecked also requires editing these strings.
                RaisePropertyChanged("Index");
            }
        }
        [JsonPropertyName("value")]
        public string Value { get; set; }

        private bool _isChecked;
        [JsonIgnore]
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }
    }
}
