/*
 * A button with an IsSelected flag and a CornerRadius, plus three subclasses. Selecting through
 * the CLR setter raises Selected with the button; on the base class only, it also moves keyboard
 * focus to it. Deselecting raises nothing. CompanyButton and CornerButton hide Selected with their
 * own typed events, so handlers on the base event never fire for them. ProductClassButton raises
 * no event at all, and CornerButton takes its font size and border brush from resource keys.
 */
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    public class CustomButton : Button
    {
        public virtual bool IsSelected
        {
            get
            {
                return (bool)GetValue(IsSelectedProperty);
            }
            set
            {
                // Only a false-to-true write through this setter raises Selected. Bindings and
                // direct SetValue calls bypass it.
                if (IsSelected == value)
                {
                    return;
                }

                SetValue(IsSelectedProperty, value);
                if (IsSelected)
                {
                    if (Selected != null)
                    {
                        Selected(this);
                    }

                    // Focus is taken after the handlers run. The subclasses below do not take
                    // focus.
                    Focus();
                }
            }
        }

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(CustomButton), new PropertyMetadata(false));

        public event Action<CustomButton> Selected;

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(CustomButton));
    }
    public class CompanyButton : CustomButton
    {
        public CompanyButton()
        {
            // Follows the resource keyed by the CustomButton type. So it uses the implicit style
            // written for CustomButton instead of one keyed by its own type.
            this.SetResourceReference(StyleProperty, typeof(CustomButton));
        }


        /// <summary>
        /// Hides the base Selected, so handlers added through a CustomButton reference never hear
        /// this button's selection.
        /// </summary>
        public new event Action<CompanyButton> Selected;

        public override bool IsSelected
        {
            get
            {
                return (bool)GetValue(IsSelectedProperty);
            }
            set
            {
                if (IsSelected == value)
                {
                    return;
                }

                SetValue(IsSelectedProperty, value);
                if (IsSelected)
                {
                    if (Selected != null)
                    {
                        Selected(this);
                    }
                }
            }
        }

    }
    public class ProductClassButton : CustomButton
    {

        public override bool IsSelected
        {
            get
            {
                return (bool)GetValue(IsSelectedProperty);
            }
            set
            {
                if (IsSelected == value)
                {
                    return;
                }

                // Only stores the value: no event is raised and focus is not moved.
                SetValue(IsSelectedProperty, value);
             
            }
        }
    }
    public class CornerButton : CustomButton
    {
        public CornerButton()
        {
            this.SetFontSizeKey(FontKeys.Small);
            this.SetBorderBrushKey(BrushKeys.Gray4);
        }
        public new event Action<CornerButton> Selected;

        public override bool IsSelected
        {
            get
            {
                return (bool)GetValue(IsSelectedProperty);
            }
            set
            {
                if (IsSelected == value)
                {
                    return;
                }

                SetValue(IsSelectedProperty, value);
                if (IsSelected)
                {
                    if (Selected != null)
                    {
                        Selected(this);
                    }
                }
            }
        }
    }
}
