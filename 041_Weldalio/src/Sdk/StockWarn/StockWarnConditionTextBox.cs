/*
 * Numeric input for one stock warning condition. It wraps a WeldalioNumericUpDownTextBox that
 * takes non-negative two-decimal values in 0.01 steps with the given unit, and copies its text
 * into Indexvalue. DefaultValue and CondUnit read and write the inner box's PreviewText and Unit.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.Sdk.StockWarn
{
    internal class StockWarnConditionTextBox : ContentControl
    {
        public WeldalioNumericUpDownTextBox InputBox;
        /// <summary>
        /// Starts empty and follows the box's text on every change. An empty text stores
        /// string.Empty.
        /// </summary>
        public string Indexvalue { get; set; } = "";

        internal StockWarnConditionTextBox(string condUnit)
        {
            InputBox = new WeldalioNumericUpDownTextBox
            {
                BorderThickness = new Thickness(1),
                Width = 198,
                Increment = 0.01M,
                Minimum = 0M,
                DecimalPlaces = 2,
                Unit = condUnit,
                HorizontalContentAlignment = HorizontalAlignment.Left
            };
            var dockPanel = new DockPanel();

            Grid grid = new Grid();
            grid.Children.Add(InputBox);
            // Only this handler updates Indexvalue, so it reflects text typed or set after the
            // handler is attached.
            InputBox.TextChanged += (sender, e) =>
            {
                if (InputBox.Text.Length > 0)
                {
                    this.Indexvalue = InputBox.Text;
                }
                else
                {
                    this.Indexvalue = string.Empty;
                }
            };
            InputMethod.SetIsInputMethodEnabled(InputBox, false); // 不自动启动输入法

            dockPanel.AddChild(grid, Dock.Left);
            Content = dockPanel;
        }

        public string DefaultValue
        {
            // Returns the box's PreviewText unchanged, not what the user has typed.
            get => InputBox.PreviewText;
            set => InputBox.PreviewText = value;
        }

        public string CondUnit
        {
            get => (string)InputBox.Unit;
            set => InputBox.Unit = value;
        }

        public string CondValueType { get; internal set; }
    }
}
