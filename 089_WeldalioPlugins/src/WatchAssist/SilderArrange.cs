using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;

namespace Weldalio.Plugins.WatchAssist
{
    /// <summary>
    /// The range setting of a watch assist condition (the rise/fall speed band), which
    /// WatchAssistConfigContentItem sets and reads: the condition's name, a slider
    /// for the start and one for the end of the range, and the range as text. The start never passes the
    /// end; with IsInfiniteMax the end at its maximum means "no upper bound" and reads as "以上".
    /// </summary>
    public class SilderArrange : StackPanel
    {
        private readonly TextBlock _title = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 4, 0) };
        private readonly Slider _startSlider = new Slider { VerticalAlignment = VerticalAlignment.Center, IsSnapToTickEnabled = true };
        private readonly Slider _endSlider = new Slider { VerticalAlignment = VerticalAlignment.Center, IsSnapToTickEnabled = true };
        private readonly TextBlock _rangeText = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(6, 0, 0, 0) };

        /// <summary>Raised after the start or the end moved.</summary>
        public event Action SilderTextChanged;

        public SilderArrange()
        {
            Orientation = Orientation.Horizontal;
            Margin = new Thickness(0, 8, 0, 0);
            Children.Add(_title);
            Children.Add(_startSlider);
            Children.Add(_endSlider);
            Children.Add(_rangeText);
            _startSlider.ValueChanged += (sender, e) =>
            {
                if (_startSlider.Value > _endSlider.Value)
                    _endSlider.Value = _startSlider.Value;
                OnRangeChanged();
            };
            _endSlider.ValueChanged += (sender, e) =>
            {
                if (_endSlider.Value < _startSlider.Value)
                    _startSlider.Value = _endSlider.Value;
                OnRangeChanged();
            };
        }

        public string TextValue
        {
            get => _title.Text;
            set => _title.Text = value;
        }

        public bool IsInfiniteMax { get; set; }

        /// <summary>Decimal places of the range text.</summary>
        public int Decimal { get; set; }

        public double Minimum
        {
            get => _startSlider.Minimum;
            set
            {
                _startSlider.Minimum = value;
                _endSlider.Minimum = value;
            }
        }

        public double Maximum
        {
            get => _startSlider.Maximum;
            set
            {
                _startSlider.Maximum = value;
                _endSlider.Maximum = value;
            }
        }

        public double SliderTickFrequency
        {
            get => _startSlider.TickFrequency;
            set
            {
                _startSlider.TickFrequency = value;
                _endSlider.TickFrequency = value;
            }
        }

        public double StartValue
        {
            get => _startSlider.Value;
            set => _startSlider.Value = value;
        }

        public double EndValue
        {
            get => _endSlider.Value;
            set => _endSlider.Value = value;
        }

        /// <summary>The width the two sliders share.</summary>
        public double SilderWidth
        {
            get => _startSlider.Width + _endSlider.Width;
            set
            {
                _startSlider.Width = value / 2;
                _endSlider.Width = value / 2;
            }
        }

        private void OnRangeChanged()
        {
            string format = "F" + Math.Max(0, Decimal).ToString(CultureInfo.InvariantCulture);
            string start = StartValue.ToString(format, CultureInfo.InvariantCulture);
            _rangeText.Text = IsInfiniteMax && EndValue >= Maximum
                ? start + Weldalio.UI.Theme.Languages.GetCurrentLanguageText("以上")
                : start + "~" + EndValue.ToString(format, CultureInfo.InvariantCulture);
            SilderTextChanged?.Invoke();
        }
    }
}
