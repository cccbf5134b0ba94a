/*
 * Lists five preset steps, from one to five times the exercise price step, as selectable buttons,
 * and offers a text box for a custom step. Picking a preset raises SelectionChangedEvent with its
 * display text. A confirmed custom value raises DiyPriceStepInputEvent with the number. Both paths
 * close the popup. The confirm button is enabled only while the box holds a positive whole
 * multiple of the step, and key and text filtering keep the box numeric.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Weldalio.Core.Extension;
using Weldalio.Sdk;
using Weldalio.Util;

namespace Weldalio.CompositeControl.OptionControl
{
    /// <summary>
    /// 价差过滤小按钮 popup
    /// </summary>
    public partial class PriceDiffFilterPopup : Popup
    {
        public event Action<string> SelectionChangedEvent;
        public event Action<double> DiyPriceStepInputEvent;

        private double _exercisePriceStep;
        public double ExercisePriceStep
        {
            get => _exercisePriceStep;
            set
            {
                // Every assignment rebuilds the preset list when the new step is positive.
                _exercisePriceStep = value;
                OnOptionKindChanged();
            }
        }

        private double _diyPriceStep;
        public double DiyPriceStep
        {
            get
            {
                return _diyPriceStep;
            }
            set
            {
                // Non-positive values are ignored. A positive value is written into the box, and
                // the confirm enablement is then rechecked directly with null event args.
                if (value > 0)
                {
                    _diyPriceStep = value;
                    NumberInputTb.Text = value.ToString();
                    NumberInputTb_TextChanged(NumberInputTb, null);
                }
            }
        }

        public RelayCommand SelectionChangedCommand
        {
            get;
            set;
        }
        private string _selectedText = string.Empty;

        public string SelectedText
        {
            get
            {
                return _selectedText;
            }
            set
            {
                // Selects each item whose text matches; the default label matches the entry ending
                // in (默认). Any match resets _diyPriceStep to -1. Text that matches no preset and
                // is not the default label is treated as a custom value and shown in the box.
                _selectedText = value;
                bool hasSelect = false;
                foreach (var item in NumberList)
                {
                    if (item.DisplayText == value || (value == "默认价差" && item.DisplayText.EndsWith("(默认)")))
                    {
                        item.IsSelected = true;
                        _diyPriceStep = -1;
                        hasSelect = true;
                    }
                    else
                    {
                        item.IsSelected = false;
                    }
                }
                if (!hasSelect && value != "默认价差")
                {
                    NumberInputTb.Text = value;
                }
            }
        }

        public ObservableCollection<OptionButtonModel> NumberList { get; set; } = new ObservableCollection<OptionButtonModel>();

        public PriceDiffFilterPopup()
        {
            InitializeComponent();
            SelectionChangedCommand = new RelayCommand(null, (o) =>
            {
                SelectionChanged(o);
            });


            DataContext = this;
        }
        private void SelectionChanged(object o)
        {
            // The selection is recorded before the event is raised and the popup closes.
            SelectedText = o.ValueAsString();
            SelectionChangedEvent?.Invoke(SelectedText);
            IsOpen = false;

        }

        private void OnOptionKindChanged()
        {
            // With a step of 0.05 the list becomes 0.05(默认), 0.1, 0.15, 0.2 and 0.25, each rounded
            // to six decimals, with the first entry selected. A non-positive step leaves the list
            // unchanged.
            if (_exercisePriceStep > 0)
            {
                _exercisePriceStep = Math.Round(_exercisePriceStep, 6);
                NumberList.Clear();
                NumberList.Add(new OptionButtonModel() { DisplayText = $"{Math.Round(_exercisePriceStep, 6)}(默认)", IsSelected = true });
                NumberList.Add(new OptionButtonModel() { DisplayText = $"{Math.Round(_exercisePriceStep * 2, 6)}" });
                NumberList.Add(new OptionButtonModel() { DisplayText = $"{Math.Round(_exercisePriceStep * 3, 6)}" });
                NumberList.Add(new OptionButtonModel() { DisplayText = $"{Math.Round(_exercisePriceStep * 4, 6)}" });
                NumberList.Add(new OptionButtonModel() { DisplayText = $"{Math.Round(_exercisePriceStep * 5, 6)}" });
            }
        }

        private void SureBtn_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            ConfirmText();
        }

        private void NumberInputTb_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // With a step of 0.05, an input of 0.15 gives k = 3 and a zero remainder, so confirm
            // is enabled. An input of 0.12 gives k = 2 and leaves 0.02, so confirm stays disabled.
            if (!string.IsNullOrEmpty(NumberInputTb.Text.Trim()) && _exercisePriceStep > 0 && double.TryParse(NumberInputTb.Text.Trim(), out double diyPriceStep) && diyPriceStep > 0 && IsIntMultiple(diyPriceStep, _exercisePriceStep))
            {
                SureBtn.IsEnabled = true;
            }
            else
            {
                SureBtn.IsEnabled = false;
            }
        }

        private void NumberInputTb_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Space and the modifier keys are swallowed. Enter confirms only while the confirm
            // button is enabled and is otherwise swallowed.
            if (e.Key == Key.Space || e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl || e.Key == Key.LeftAlt || e.Key == Key.RightAlt || e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                e.Handled = true;
            }
            else //Enter键
            {
                if (e.Key == Key.Enter)
                {
                    if (SureBtn.IsEnabled)
                        ConfirmText();
                    else
                        e.Handled = true;
                }
            }
        }

        private void NumberInputTb_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Rejects characters other than digits and dots. It also rejects any input where the
            // current text with the new characters appended no longer parses, such as a second
            // dot.
            if (!IsNumberic(e.Text))
            {
                e.Handled = true;
            }

            if (!double.TryParse(NumberInputTb.Text + e.Text, out _))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Enablement here repeats the input check, so empty text disables confirm and a
        /// pre-filled value must still pass the multiple test.
        /// </summary>
        private void Popup_Opened(object sender, EventArgs e)
        {
            NumberInputTb_TextChanged(NumberInputTb, null);
        }

        private bool IsNumberic(string str)
        {
            // Empty input counts as non-numeric.
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }
            foreach (char item in str)
            {
                if (!char.IsDigit(item) && item != '.')
                {
                    return false;
                }
            }
            return true;
        }

        private bool IsIntMultiple(double a, double b, double epsilon = 1e-9)
        {
            // Returns false rather than dividing by a near-zero step.
            if (Math.Abs(b) < epsilon) return false;
            int k = (int)Math.Round(a / b);
            return Math.Abs(a - k * b) < epsilon;
        }

        private void ConfirmText()
        {
            // Text that fails to parse stays in the box, a non-positive number is cleared, and in
            // every case the popup closes. A typed value equal to a preset's text selects that
            // preset and sets _diyPriceStep back to -1 through SelectedText.
            if (double.TryParse(NumberInputTb.Text, out double num))
            {
                if (num > 0)
                {
                    _diyPriceStep = num;
                    SelectedText = NumberInputTb.Text;
                    DiyPriceStepInputEvent?.Invoke(num);
                }
                else
                {
                    NumberInputTb.Text = string.Empty;
                }
            }

            IsOpen = false;
        }
    }
}
