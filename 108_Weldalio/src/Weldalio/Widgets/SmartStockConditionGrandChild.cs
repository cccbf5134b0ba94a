/*
 * Leaf node of the condition hierarchy, read from the "children" array of a
 * SmartStockConditionChild. It carries the same JSON keys as the upper levels but has no children
 * of its own; only Label and IsChecked raise PropertyChanged, so a translated Label reaches
 * listeners.
 */
using System;
using System.Text.Json.Serialization;

namespace Weldalio.Widgets
{
    public class SmartStockConditionGrandChild : BaseNotifyPropertyChanged
    {
        [JsonPropertyName("unit")]
        public string Unit { get; set; }

        [JsonPropertyName("trackpoint")]
        public string Trackpoint { get; set; }

        [JsonPropertyName("is_before")]
        public bool Is_before { get; set; }

        [JsonPropertyName("remark")]
        public string Remark { get; set; }

        [JsonPropertyName("recommend")]
        public string Recommend { get; set; }

        private string _label;
        [JsonPropertyName("label")]
        public string Label
        {
            get { return _label; }
            set
            {
                _label = value;
                RaisePropertyChanged(nameof(Label));
            }
        }

        [JsonPropertyName("type")]
        public string Type { get; set; }

        [JsonPropertyName("priority")]
        public float Priority { get; set; }

        [JsonPropertyName("value")]
        public string Value { get; set; }

        [JsonPropertyName("not_show")]
        public bool Not_show { get; set; }

        [JsonPropertyName("parents")]
        public string Parents { get; set; }


        private bool _isChecked;
        /// <summary>
        /// JsonIgnore keeps this selection flag out of serialization: it starts false after
        /// deserialization and is never written back to JSON.
        /// </summary>
        [JsonIgnore]
        public bool IsChecked

        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                RaisePropertyChanged(nameof(IsChecked));
            }

        }
    }
}
