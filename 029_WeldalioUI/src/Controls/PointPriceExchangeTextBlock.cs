/*
 * A text block whose Text is produced from three of its own properties, PriceStep, IsPoint and
 * ExchangeText, by a one-way multi-binding to itself set up in the constructor. The nested
 * converter parses all three values. With IsPoint true, it shows the rate times the step as a
 * price difference. Otherwise it shows the rate divided by the step, rounded to a whole count of
 * steps. A value that fails to parse, a rate that is not positive, or a zero step in count mode
 * leaves Text null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Weldalio.UI.Controls
{
    public class PointPriceExchangeTextBlock : TextBlock
    {
        #region Public Properties

        public static readonly DependencyProperty PriceStepProperty = DependencyProperty.Register(
            "PriceStep", typeof(double), typeof(PointPriceExchangeTextBlock), new PropertyMetadata(0.0));

        public virtual double PriceStep
        {
            get { return (double)GetValue(PriceStepProperty); }
            set { SetValue(PriceStepProperty, value); }
        }

        public static readonly DependencyProperty IsPointProperty = DependencyProperty.Register(
            "IsPoint", typeof(bool), typeof(PointPriceExchangeTextBlock), new PropertyMetadata(true));

        public virtual bool IsPoint
        {
            get { return (bool)GetValue(IsPointProperty); }
            set
            {
                if (IsPoint == value)
                {
                    return;
                }

                SetValue(IsPointProperty, value);
            }
        }
        public static readonly DependencyProperty ExchangeTextProperty = DependencyProperty.Register(
           "ExchangeText", typeof(string), typeof(PointPriceExchangeTextBlock), new PropertyMetadata(""));

        public virtual string ExchangeText
        {
            get { return (string)GetValue(ExchangeTextProperty); }
            set
            {
                if (ExchangeText == value)
                {
                    return;
                }

                SetValue(ExchangeTextProperty, value);
            }
        }
        #endregion

        #region Constructors

        public PointPriceExchangeTextBlock()
        {
            // Every source is this control itself, so a change to any of the three properties
            // re-runs the converter. Setting Text locally would replace this binding.
            var valuesBinding = new MultiBinding
            {
                Mode = BindingMode.OneWay
            };
            var bindingByPriceStep = new Binding
            {
                Path = new PropertyPath("PriceStep"),
                Source = this,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            var bindingByIsPoint = new Binding
            {
                Path = new PropertyPath("IsPoint"),
                Source = this,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            var bindingExchangeText = new Binding
            {
                Path = new PropertyPath("ExchangeText"),
                Source = this,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            valuesBinding.Bindings.Add(bindingByPriceStep);
            valuesBinding.Bindings.Add(bindingByIsPoint);
            valuesBinding.Bindings.Add(bindingExchangeText);
            valuesBinding.Converter = new PointPriceConverter();
            SetBinding(TextProperty, valuesBinding);
        }

        #endregion

        #region PointPriceConvert

        public class PointPriceConverter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter,
                          CultureInfo culture)
            {
                // The values arrive in the order the bindings were added: PriceStep, IsPoint,
                // ExchangeText.
                if ((values == null) || (values.Length != 3))
                {
                    return null;
                }
                double step;
                // Each value is turned into text and parsed with the thread's current culture, not
                // the culture argument.
                var isDoubleParsed = double.TryParse(values[0].ToString(), out step);
                if (!isDoubleParsed)
                {
                    return null;
                }
                bool isPoint;
                var isBoolParsed = bool.TryParse(values[1].ToString(), out isPoint);
                if (!isBoolParsed)
                {
                    return null;
                }
                double exchangeRate;
                var isExchangeRateParsed = double.TryParse(values[2].ToString(), out exchangeRate);
                // The default empty ExchangeText fails here, so Text stays null until a positive
                // rate is set.
                if (!isExchangeRateParsed || exchangeRate <= 0)
                {
                    return null;
                }
                int priceExchanged;
                if (isPoint)
                {
                    // Example: a rate of 4 and a step of 0.5 give 折合价差2. A zero step still passes
                    // here and gives 0.
                    var price = exchangeRate * step;
                    return string.Format("折合价差{0}", price);
                }

                // Guards the division below.
                if (step == 0)
                {
                    return null;
                }
                // Math.Round rounds halves to even. A rate of 1.25 over a step of 0.5 is 2.5 and
                // shows 折合跳点数2, while 3 over 0.5 shows 折合跳点数6.
                priceExchanged = (int)Math.Round(exchangeRate / step);
                return string.Format("折合跳点数{0}", priceExchanged);
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
                          CultureInfo culture)
            {
                // The binding is one-way, so nothing is written back.
                return null;
            }
        }

        #endregion
    }
}
