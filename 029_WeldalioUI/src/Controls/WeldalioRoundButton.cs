using Weldalio.UI.Theming.Data;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// Displays a round button with border.
    /// </summary>
    public class WeldalioRoundButton : Button
    {
        // ***** Fields *****

        /// <summary>
        /// Identifies the <see cref="InsideRoundRadius"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty InsideRoundRadiusProperty = DependencyProperty.Register(nameof(InsideRoundRadius), typeof(double), typeof(WeldalioRoundButton), new PropertyMetadata(ValueBoxes.Double10Box));

        /// <summary>
        /// Identifies the <see cref="OutsideRoundRadius"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OutsideRoundRadiusProperty = DependencyProperty.Register(nameof(OutsideRoundRadius), typeof(double), typeof(WeldalioRoundButton), new PropertyMetadata(ValueBoxes.Double20Box));

        // ***** Properties *****

        /// <summary>The data of the row the button marks (089's full-speed board: the level's row), with its row and column.</summary>
        public object BindingContext { get; set; }

        public int BindingContextRowIndex { get; set; }

        public int BindingContextColumnIndex { get; set; }

        #region InsideRoundRadius
        /// <summary>
        /// Get or sets radius of inside round element.
        /// </summary>
        public double InsideRoundRadius
        {
            // The default comes from the shared ValueBoxes.Double10Box, avoiding a fresh boxed
            // double per instance.
            get => (double)GetValue(InsideRoundRadiusProperty);
            set => SetValue(InsideRoundRadiusProperty, value);
        }
        #endregion

        #region OutsideRoundRadius
        /// <summary>
        /// Get or sets radius of outside round element.
        /// </summary>
        public double OutsideRoundRadius
        {
            // The default comes from the shared ValueBoxes.Double20Box; no coercion or validation
            // keeps it larger than InsideRoundRadius, so any double is accepted.
            get => (double)GetValue(OutsideRoundRadiusProperty);
            set => SetValue(OutsideRoundRadiusProperty, value);
        }
        #endregion
    }
}
