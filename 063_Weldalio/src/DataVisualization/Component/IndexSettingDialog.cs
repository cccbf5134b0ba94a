using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Util;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// The parameter editor of one indicator for a period, which SingleIndicatorsDialog shows: a row per parameter (its
    /// name and value). A set of values that IndicatorParamterManager.IsParamCorrect accepts (each within its range) is
    /// stored for the period (SetParamList) and the chart told (the changed callback); ResetDefual shows the stored values
    /// again, after the dialog restored the defaults.
    /// </summary>
    public class IndexSettingDialog : UserControl
    {
        private readonly string _packKey;
        private readonly Period _period;
        private readonly Action _changed;
        private readonly StackPanel _rows = new StackPanel { Margin = new Thickness(12) };
        private readonly List<TextBox> _boxes = new List<TextBox>();
        private bool _showing;

        public IndexSettingDialog(Security security, Period period, IndicatorInfo indicator, Action changed)
        {
            _packKey = indicator?.PackKey ?? string.Empty;
            _period = period;
            _changed = changed;
            Content = new ScrollViewer { Content = _rows, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            ResetDefual();
        }

        public void ResetDefual()
        {
            _showing = true;
            _rows.Children.Clear();
            _boxes.Clear();
            foreach (IndicatorParamsInfo param in Singleton<IndicatorParamterManager>.GetInstance().GetParamsInfoList(_packKey, _period))
            {
                var row = new DockPanel { Margin = new Thickness(0, 0, 0, 8) };
                var name = new TextBlock { Text = param.DisplayName, Width = 120, VerticalAlignment = VerticalAlignment.Center };
                var box = new TextBox { Text = param.ParamValue.ToString(), Width = 80, ToolTip = $"{param.Min}-{param.Max}" };
                box.TextChanged += (sender, e) => Apply();
                row.Children.Add(name);
                row.Children.Add(box);
                _rows.Children.Add(row);
                _boxes.Add(box);
            }
            _showing = false;
        }

        private void Apply()
        {
            if (_showing)
            {
                return;
            }
            var values = new List<int>();
            foreach (TextBox box in _boxes)
            {
                if (!int.TryParse(box.Text, out int value))
                {
                    return;
                }
                values.Add(value);
            }
            var manager = Singleton<IndicatorParamterManager>.GetInstance();
            if (manager.IsParamCorrect(_packKey, values))
            {
                manager.SetParamList(_packKey, _period, values);
                _changed?.Invoke();
            }
        }
    }
}
