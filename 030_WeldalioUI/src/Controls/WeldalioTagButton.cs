/*
 * Defines two radio buttons, each with a preset style key and with corner-radius and size setters,
 * plus a StackPanel that joins its buttons into one segmented group. During rendering the group
 * rewrites each child's attached corner radius: the first child keeps only its leading corners,
 * the last keeps only its trailing ones, and middle children get none. Every child after the first
 * is pulled back by its border thickness so that neighbouring borders overlap.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.UI.Attach;

namespace Weldalio.UI.Controls
{
    public class WeldalioColorRadioButton : RadioButton
    {
        public WeldalioColorRadioButton()
        {
            this.StyleKey = "Weldalio.RadioButtonColorStyle";
        }
        
        public string StyleKey
        {
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    ContentControlExtension.SetStyleKey(this, value);
                }
            }
        }
        
        public CornerRadius CornerRadius
        {
            set => SetValue(WeldalioBorderElement.CornerRadiusProperty, value);
        }
        
        public WidgetSize Size
        {
            set => SetValue(WeldalioInfoElement.WidgetSizeProperty, value);
        }
    }

    public class WeldalioButtonGroup : StackPanel
    {
        public WeldalioButtonGroup()
        {
        }

        /// <summary>
        /// Each child must be a ButtonBase or the cast throws InvalidCastException. With zero or
        /// one child nothing changes, so a lone button keeps all its corners.
        /// </summary>
        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            var count = Children.Count;
            if (count <= 1)
                return;
            for (var index = 0; index < count; index++)
            {
                var def = (ButtonBase)Children[index];
                var preRadius = (CornerRadius)def.GetValue(WeldalioBorderElement.CornerRadiusProperty);

                if (this.Children.IndexOf(this.Children[index]) != 0)
                {
                    // A 1-unit border gives a margin of -1 on the left (horizontal) or the top
                    // (vertical). This replaces any margin the child already had.
                    var marginLeft = 0.0 - def.BorderThickness.Left;
                    var marginTop = 0.0 - def.BorderThickness.Top;
                    def.Margin = this.Orientation == Orientation.Horizontal ? new Thickness(marginLeft, 0, 0, 0) : new Thickness(0, marginTop, 0, 0);
                    if (this.Children.IndexOf(this.Children[index]) != this.Children.Count - 1)
                    {
                        def.SetValue(WeldalioBorderElement.CornerRadiusProperty, new CornerRadius(0));
                    }
                    else
                    {
                        // With radius 4 on every corner, the horizontal case gives (0,4,4,0) and
                        // the vertical case keeps only the bottom corners, giving (0,0,4,4).
                        def.SetValue(WeldalioBorderElement.CornerRadiusProperty,
                            this.Orientation == Orientation.Horizontal ? new CornerRadius(0, preRadius.TopRight, preRadius.BottomRight, 0) : 
                                new CornerRadius(0,0,  preRadius.BottomRight,  preRadius.BottomLeft));
                    }
                }
                else
                {
                    def.SetValue(WeldalioBorderElement.CornerRadiusProperty,
                        this.Orientation == Orientation.Horizontal ? new CornerRadius(preRadius.TopLeft, 0, 0, preRadius.BottomLeft) :  
                            new CornerRadius(preRadius.TopLeft, preRadius.TopRight, 0, 0));
                }
            }
        }

        public string style
        {
            set
            {
                // Binds Style to a dynamic resource by key. Unlike the other key setters here,
                // this one does not skip null or empty values.
                this.SetResourceReference(StyleProperty, value);
            }
        }
    }

    public class WeldalioBorderRadioButton : RadioButton
    {
        public WeldalioBorderRadioButton()
        {
            // Set as a local value, so it outranks any BorderThickness setter in the style.
            this.BorderThickness = new Thickness(1);
            this.StyleKey = "Weldalio.RadioButtonBorderStyle";
        }
        
        public CornerRadius CornerRadius
        {
            set => SetValue(WeldalioBorderElement.CornerRadiusProperty, value);
        }
        
        public string StyleKey
        {
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    ContentControlExtension.SetStyleKey(this, value);
                }
            }
        }

        public WidgetSize Size
        {
            set => SetValue(WeldalioInfoElement.WidgetSizeProperty, value);
        }
    }
}
