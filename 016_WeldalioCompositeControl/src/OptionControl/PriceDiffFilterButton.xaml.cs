/*
 * Shows a small button whose caption is the chosen price-step filter. Clicking the button opens a
 * PriceDiffFilterPopup below it, which is built on first use. The popup reports either a preset
 * from its list or a typed custom value. The button turns either one into its caption and raises
 * FilterNumberChanged with the numeric step. SetExercisePriceStep must first be given a security,
 * because the step it computes feeds the popup's presets and resets the caption to the default
 * label.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.UI.Controls;

namespace Weldalio.CompositeControl.OptionControl
{
    /// <summary>
    /// 价差过滤小按钮
    /// </summary>
    public partial class PriceDiffFilterButton : UserControl
    {
        public event Action<double> FilterNumberChanged;
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(PriceDiffFilterButton), new PropertyMetadata(false));

        /// <summary>
        /// True when the last choice was typed rather than picked from the list. In that case the
        /// icon click refills the popup's input box with FilterNumber.
        /// </summary>
        private bool _lastSelectedIsFreeNumber;
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        private Security _security = Security.BadSecurity;

        private double _exercisePriceStep;

        /// <summary>
        /// Holds the caption as it was just before each new choice, so SetLastPrice can restore it.
        /// </summary>
        private string _lastPriceText;

        private string _selectedText = string.Empty;

        private double _filterNumber;

        private PriceDiffFilterPopup _priceDiffFilterPopup;

        public string SelectedText
        {
            get { return _selectedText; }
            set
            {
                // Null or empty clears the popup's selection and leaves the caption text
                // unchanged. Any other value becomes the caption.
                _selectedText = value;
                if (string.IsNullOrEmpty(value))
                {
                    if (_priceDiffFilterPopup != null)
                        _priceDiffFilterPopup.SelectedText = string.Empty;
                }
                else
                {
                    ButtonNameTb.Text = value;
                }
            }
        }

        public double SelectedNumber
        {
            get
            {
                // The default label stands for the current exercise price step. Any other text is
                // converted with ValueAsDouble.
                if (_selectedText == "默认价差")
                {
                    return _exercisePriceStep;
                }
                else
                    return _selectedText.ValueAsDouble();
            }
        }

        public double FilterNumber
        {
            get => _filterNumber;
            set
            {
                _filterNumber = value;
                ButtonNameTb.Text = value.ToString();
            }
        }

        private Dictionary<string, bool> _buttonNameDic = new Dictionary<string, bool>();
        public Dictionary<string, bool> ButtonNameDic { get => _buttonNameDic; set => _buttonNameDic = value; }

        public PriceDiffFilterButton()
        {

            InitializeComponent();
            DataContext = this;
        }

        private void IconBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The popup is built and wired once, then reused on later clicks. FilterNumber is
            // passed on only when it is above -1, and the popup's DiyPriceStep setter ignores
            // values that are not positive.
            if (_priceDiffFilterPopup == null)
            {
                _priceDiffFilterPopup = new PriceDiffFilterPopup();
                _priceDiffFilterPopup.ExercisePriceStep = _exercisePriceStep;
                _priceDiffFilterPopup.PlacementTarget = this;
                _priceDiffFilterPopup.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                _priceDiffFilterPopup.SelectedText = SelectedText;
                _priceDiffFilterPopup.SelectionChangedEvent += NumberFilterPopup_SelectionChangedEvent;
                _priceDiffFilterPopup.DiyPriceStepInputEvent += NumberFilterPopup_FilterNumberInputEvent;
                if (FilterNumber > -1)
                    _priceDiffFilterPopup.DiyPriceStep = FilterNumber;
            }
            if (_lastSelectedIsFreeNumber && FilterNumber > -1)
            {
                _priceDiffFilterPopup.DiyPriceStep = FilterNumber;
            }
            _priceDiffFilterPopup.IsOpen = true;
        }

        private void NumberFilterPopup_SelectionChangedEvent(string selection)
        {
            _lastSelectedIsFreeNumber = false;
            _lastPriceText = SelectedText;
            SelectedText = selection;
            // A preset such as 0.1 parses and is raised as it is. The default entry, for example
            // 0.05(默认), fails to parse, so the caption becomes the default label and the exercise
            // step is raised instead.
            if (double.TryParse(selection, out double number))
                FilterNumberChanged?.Invoke(number);
            else
            {
                if (selection.EndsWith("(默认)"))
                {
                    SelectedText = "默认价差";
                    FilterNumberChanged?.Invoke(_exercisePriceStep);
                }

            }
        }

        private void NumberFilterPopup_FilterNumberInputEvent(double number)
        {
            _lastSelectedIsFreeNumber = true;
            _lastPriceText = SelectedText;
            // A typed value becomes both the caption and FilterNumber before the event is raised.
            SelectedText = number.ToString();
            FilterNumber = number;
            FilterNumberChanged?.Invoke(number);
        }

        public void SetExercisePriceStep(Security inPutSecurity)
        {
            // Returns early for BadSecurity or the current security, so the presets and caption
            // reset only when the security changes.
            if (inPutSecurity == Security.BadSecurity || inPutSecurity == _security)
            {
                return;
            }

            double exercisePriceStep = OptionCommon.GetOptionMinPriceStep(inPutSecurity);

            _security = inPutSecurity;
            _exercisePriceStep = exercisePriceStep;
            if (_priceDiffFilterPopup != null)
            {
                _priceDiffFilterPopup.ExercisePriceStep = exercisePriceStep;
            }
            SelectedText = "默认价差";
        }

        public void SetLastPrice()
        {
            // Before any choice has been made the saved text is null, which takes the empty branch
            // of SelectedText.
            SelectedText = _lastPriceText;
        }
    }
}
