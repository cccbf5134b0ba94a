/*
 * Models one middle-level condition in the smart stock condition tree, read from JSON with
 * System.Text.Json, and adds UI state the JSON does not carry: a checked flag, a numeric range and
 * a point collection, all marked JsonIgnore. Setting Recommend derives VisualBackgroundUrl, and
 * StartValue and EndValue round what they are given to two decimals. UpdateLanguageText swaps
 * Label, Unit and each grandchild Label for the current language text, and
 * SmartStockConditionModel performs the same translation inline for the whole tree.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using static Weldalio.UI.Theme;

namespace Weldalio.Widgets
{
    public class SmartStockConditionChild : BaseNotifyPropertyChanged, IUpdateLanguage
    {
        /// <summary>
        /// Points is JsonIgnore, so the deserializer never fills it; the constructor gives every
        /// instance an empty PointCollection so Points is non-null from the start.
        /// </summary>
        public SmartStockConditionChild()
        {
            if (Points == null)
            {
                Points= new System.Windows.Media.PointCollection();
            }           
        }

        [JsonPropertyName("unit")]
        public string Unit { get; set; }

        [JsonPropertyName("trackpoint")]
        public string Trackpoint { get; set; }

        [JsonPropertyName("is_before")]
        public bool Is_before { get; set; }

        [JsonPropertyName("remark")]
        public string Remark { get; set; }

        private string _recommend;
        [JsonPropertyName("recommend")]
        public string Recommend 
        {
            get { return _recommend; }
            // Raises no PropertyChanged, for Recommend or for the derived URL. A null or empty
            // value clears VisualBackgroundUrl to an empty string; any other value, say "abc",
            // yields a fixed chart endpoint prefix followed by "abc.json".
            set 
            {
                _recommend = value;
                if (string.IsNullOrEmpty(_recommend))
                {
                    VisualBackgroundUrl = string.Empty;
                }
                else
                {
                    VisualBackgroundUrl = "https://eq.quotes.example/open/api/condition-stock-fund/chart/v1/" + _recommend + ".json";
                }               
            }
        }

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

        private bool _IsChecked;
        [JsonIgnore]
        public bool IsChecked
        {
            get { return _IsChecked; }
            set 
            {
                _IsChecked = value;
                RaisePropertyChanged(nameof(IsChecked));        
            }

        }

        private List<SmartStockConditionGrandChild> _children;
        [JsonPropertyName("children")]
        public List<SmartStockConditionGrandChild> Children
        {
            get { return _children; }
            set
            {
                _children = value;
                RaisePropertyChanged(nameof(Children));
            }
        }

        private double _minValue;
        [JsonIgnore]
        public double MinValue
        {
            get { return _minValue; }
            set
            {
                _minValue = value;
                RaisePropertyChanged(nameof(MinValue));
            }
        }

        private double _maxValue;
        [JsonIgnore]
        public double MaxValue
        {
            get { return _maxValue; }
            set
            {
                _maxValue = value;
                RaisePropertyChanged(nameof(MaxValue));
            }
        }

        private double _startValue;
        [JsonIgnore]
        public double StartValue
        {
            get { return _startValue; }
            // Rounds to at most two decimals by formatting with "0.##" and parsing back, both in
            // the current culture: 3.14159 is stored as 3.14, 2.5 as 2.5, 7.999 as 8.
            set
            {
                _startValue = double.Parse(value.ToString("0.##")) ;

                RaisePropertyChanged(nameof(StartValue));
            }
        }

        private double _endValue;
        [JsonIgnore]
        public double EndValue
        {
            get { return _endValue; }
            // Same two-decimal rounding as StartValue, so the stored value may differ slightly
            // from what was assigned.
            set
            {
                _endValue = double.Parse(value.ToString("0.##"));
                RaisePropertyChanged(nameof(EndValue));
            }
        }

        [JsonIgnore]
        public string VisualBackgroundUrl { get; set; }

        private System.Windows.Media.PointCollection _points;
        [JsonIgnore]
        public System.Windows.Media.PointCollection Points
        {
            get { return _points; }
            set
            {
                _points = value;
                RaisePropertyChanged(nameof(Points));
            }
        }

        /// <summary>
        /// Translates in place, working on whatever text the properties hold now; Unit changes
        /// without a PropertyChanged event, and a null Children list skips the grandchild step.
        /// </summary>
        public void UpdateLanguageText()
        {
            Label = Languages.GetCurrentLanguageText(Label);
            Unit = Languages.GetCurrentLanguageText(Unit);

            if (Children != null)
            {
                foreach(var grand in Children)
                {
                    grand.Label = Languages.GetCurrentLanguageText(grand.Label);
                }
            }
        }
    }
}
