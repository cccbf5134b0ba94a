/*
 * Adds a unit label to the numeric box: a string Unit is shown as text, a Geometry as an icon, and
 * a null Unit collapses the label. The label is found in OnApplyTemplate and refreshed both there
 * and whenever Unit changes, so a Unit set before the template exists is still shown.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// 带单位的文本框
    /// </summary>
    public class WeldalioNumberUnitTextBox : WeldalioNumberTextBox
    {
        /// <summary>
        /// Defaults to null, so the label starts collapsed once the template is applied.
        /// </summary>
        public static readonly DependencyProperty UnitProperty = DependencyProperty.Register("Unit", typeof(object), typeof(WeldalioNumberUnitTextBox), new PropertyMetadata(null, OnUnitChanged));

        private static void OnUnitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is WeldalioNumberUnitTextBox box)
            {
                // Before the template is applied _label is null and this does nothing;
                // OnApplyTemplate catches up.
                box.UpdateUnitLabel();
            }
        }

        /// <summary>
        /// 单位元素
        /// </summary>
        private const string ElementUnit = "PART_Unit";

        /// <summary>
        /// 文本元素
        /// </summary>
        private const string ElementTextBox = "PART_ContentHost";

        private Label _label;

        private ScrollViewer _scrollViewer;

        public object Unit
        {
            get => GetValue(UnitProperty);
            set => SetValue(UnitProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _label = GetTemplateChild(ElementUnit) as Label;
            _scrollViewer = GetTemplateChild(ElementTextBox) as ScrollViewer;
            if(_scrollViewer != null)
            {
                _scrollViewer.Padding = new Thickness(0);
            }

            UpdateUnitLabel();
        }

        /// <summary>
        /// Shows Unit in the label; runs when the template is applied and when Unit changes.
        /// </summary>
        private void UpdateUnitLabel()
        {
            if (_label != null)
            {
                if (Unit == null)
                {
                    _label.Visibility= System.Windows.Visibility.Collapsed;
                }
                else
                {
                    _label.Visibility = System.Windows.Visibility.Visible;
                }

                

                if (Unit is Geometry g)
                {
                    // A new WeldalioIcon wraps the geometry each time Unit changes or the template
                    // is applied.
                    var s = new WeldalioIcon { IconGeometry = g, IsEnableHoverChange = false };
                    _label.Content = s;
                }
                else if (Unit is string u) 
                {
                    _label.Content = u;
                }


            }
        }
    }
}
