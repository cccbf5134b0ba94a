/*
 * Top level of the condition hierarchy, one entry of the "tree" array, holding its
 * SmartStockConditionChild nodes under "children". Property names map to the JSON keys one to one
 * through JsonPropertyName.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Widgets
{
    public class SmartStockConditionTree : BaseNotifyPropertyChanged
    {
        [JsonPropertyName("unit")]
        public string Unit { get; set; }

        [JsonPropertyName("trackpoint")]
        public string Trackpoint { get; set; }

        /// <summary>
        /// Replacing the whole list raises PropertyChanged; adding or removing items in the
        /// existing List notifies no one.
        /// </summary>
        private List<SmartStockConditionChild> _children;
        [JsonPropertyName("children")]
        public List<SmartStockConditionChild> Children
        {
            get { return _children; }
            set 
            {
                _children = value;
                RaisePropertyChanged(nameof(Children));
            }
        }

        [JsonPropertyName("is_before")]
        public bool Is_before { get; set; }

        [JsonPropertyName("remark")]
        public string Remark { get; set; }

        [JsonPropertyName("recommend")]
        public string Recommend { get; set; }

        /// <summary>
        /// Notifies on set, so the translation SmartStockConditionModel.UpdateLanguageText applies
        /// to this Label reaches listeners.
        /// </summary>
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
    }
}
