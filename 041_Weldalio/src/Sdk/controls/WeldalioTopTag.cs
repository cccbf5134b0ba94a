/*
 * A tab-style radio button that repaints its content's background when the pointer enters or
 * leaves, when it is checked or unchecked, and when the theme changes. For hover, it either
 * animates a new SolidColorBrush with colour animations, if the "basic_set/Display/animation"
 * setting reads "true", or assigns a theme resource key. Content is handled by its type: a
 * ContentControl, the stackpenl panel of a Split_Button, or the Border under the pointer inside a
 * ComboBox. That Border is kept in last_border so that the leave handler can restore it. On
 * Loaded, the tag registers itself once with ThemeColorEventMananger, and later theme events call
 * HandleThemeColorChanged.
 */
using System;

using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk.Controls
{
    public class PeriodTag : WeldalioTopTag
    {
        public PeriodTag()
            : base()
        {
            // Uses the WeldalioTopTag style resource, so period tags look the same as top tags and
            // follow a theme swap through the resource reference.
            SetResourceReference(Button.StyleProperty, typeof(WeldalioTopTag));
        }
    }

    public class WeldalioTopTag : WeldalioTag, IWeakEventListener, IThemeColorChangedInterface
    {
        /// <summary>
        /// Filled lazily from WeldalioTopTabHelper on first hover; HandleThemeColorChanged only
        /// refreshes their colours once they are set.
        /// </summary>
        ColorAnimation KeyFarmes_Enter;
        ColorAnimation KeyFarmes_Leave;

        /// <summary>
        /// When true, mouse-enter takes the resource-key path even when animation is switched on.
        /// Only the MouseEnter handler reads this field.
        /// </summary>
        public bool ForceDisableAnimation;
        public WeldalioTopTag()
            : base()
        {
            // Runs on every load, so a theme change that happened while the tag was out of the
            // visual tree is caught when it comes back.
            this.Loaded += OnThemeColorLoaded;
            this.MouseEnter += (object sender, System.Windows.Input.MouseEventArgs e) =>
            {
                // A checked tag keeps its selected background, so hovering does not overwrite it.
                if (IsChecked == true) return;
                // The setting is compared as the exact string "true"; any other value falls
                // through to the static resource key.
                if (personal_center.instance.GetValue("basic_set/Display/animation") == "true" && !ForceDisableAnimation)
                {
                    if (KeyFarmes_Enter == null)
                        KeyFarmes_Enter = WeldalioTopTabHelper.KeyFarmes_Enter;
                    // A fresh brush is used on each hover, so the animation's From and To values
                    // alone decide the colours shown.
                    SolidColorBrush myBrush2 = new SolidColorBrush();
                    myBrush2.BeginAnimation(SolidColorBrush.ColorProperty, KeyFarmes_Enter, HandoffBehavior.Compose);
                    if (this.Content is ContentControl)
                    {
                        (this.Content as ContentControl).Background = myBrush2;
                    }
                    else if (this.Content is Split_Button)
                    {
                        (this.Content as Split_Button).stackpenl.Background = myBrush2;
                    }
                    else if (this.Content is ComboBox)
                    {
                        ComboBox comboBox = this.Content as ComboBox;
                        // The "as Border" cast turns any hit that is not a Border into null, so
                        // only a Border directly under the pointer gets painted. Otherwise
                        // last_border keeps its earlier value.
                        IInputElement d = comboBox.InputHitTest(e.GetPosition(comboBox)) as Border;
                        if (d != null && d is FrameworkElement)
                        {
                            if (d is Border)
                            {
                                (d as Border).Background = myBrush2;
                                // The Border is remembered because, by the time the mouse leaves,
                                // the pointer is no longer over it and cannot be hit-tested again.
                                last_border = d as Border;
                            }
                        }
                    }
                }
                else
                {
                    // Without animation, hover switches straight to the mouse-over resource key.
                    if (this.Content is ContentControl)
                        (this.Content as ContentControl).SetBackgroundKey("Brush.ControlMouseOver");
                    else if (Content is Split_Button)
                    {
                        ((Content as Split_Button).stackpenl).SetBackgroundKey("Brush.ControlMouseOver");
                    }
                    else if (this.Content is ComboBox)
                    {
                        ComboBox comboBox = this.Content as ComboBox;
                        IInputElement d = comboBox.InputHitTest(e.GetPosition(comboBox)) as Border;
                        if (d != null && d is FrameworkElement)
                        {
                            if (d is Border)
                            {
                                (d as Border).SetBackgroundKey("Brush.ControlMouseOver");
                                last_border = d as Border;
                            }
                        }
                    }
                }
            };
            this.MouseLeave += (object sender, System.Windows.Input.MouseEventArgs e) =>
            {
                // As on enter, a checked tag is left alone.
                if (IsChecked == true) return;
                if (personal_center.instance.GetValue("basic_set/Display/animation") == "true")
                {
                    if (KeyFarmes_Leave == null)
                        KeyFarmes_Leave = WeldalioTopTabHelper.KeyFarmes_Leave;
                    SolidColorBrush myBrush2 = new SolidColorBrush();

                    myBrush2.BeginAnimation(SolidColorBrush.ColorProperty, KeyFarmes_Leave, HandoffBehavior.Compose);
                    if (Content is ContentControl)
                    {
                        (Content as ContentControl).Background = myBrush2;
                    }
                    else if (this.Content is Split_Button)
                    {
                        (this.Content as Split_Button).stackpenl.Background = myBrush2;
                    }
                    else if (this.Content is ComboBox)
                    {
                        // last_border is null if no enter ever hit a Border, and then nothing is
                        // restored.
                        if (last_border != null)
                            last_border.Background = myBrush2;
                    }
                }
                else
                {
                    if (Content is ContentControl)
                        (Content as ContentControl).SetBackgroundKey("TabItem.Static.Background");
                    else if (this.Content is Split_Button)
                    {
                        ((Content as Split_Button).stackpenl).SetBackgroundKey("TabItem.Static.Background");
                    }
                    else if (this.Content is ComboBox)
                    {
                        if (last_border != null)
                            last_border.SetBackgroundKey("TabItem.Static.Background");
                    }
                }
            };
            // Only ContentControl and Split_Button content are reset here; ComboBox borders keep
            // whatever hover last set.
            this.Unchecked += (object sender, System.Windows.RoutedEventArgs e) =>
            {
                if (this.Content is ContentControl)
                    (this.Content as ContentControl).SetBackgroundKey("TabItem.Static.Background");
                else if (this.Content is Split_Button)
                {
                    ((Content as Split_Button).stackpenl).SetBackgroundKey("TabItem.Static.Background");
                }
            };
            this.Checked += (object sender, System.Windows.RoutedEventArgs e) =>
            {
                if (Content is ContentControl)
                    (Content as ContentControl).SetBackgroundKey("Brush.WeldalioTag.SelectedBackground");
                else if (this.Content is Split_Button)
                {
                    ((Content as Split_Button).stackpenl).SetBackgroundKey("Brush.WeldalioTag.SelectedBackground");
                }
            };
        }
        /// <summary>
        /// Theme name recorded at the last load, compared on the next load to detect a change.
        /// </summary>
        public string color_profile_name;
        private Border last_border;
        /// <summary>
        /// On the first load color_profile_name is empty, so nothing is repainted and only the name
        /// is stored. For example, if the tag loads under theme "A", is unloaded, the theme
        /// switches to "B" and the tag loads again, the names differ, so it repaints and stores
        /// "B".
        /// </summary>
        public void OnThemeColorLoaded(object obj, EventArgs e)
        {
            if (this.IsLoaded)
            {
                if (!string.IsNullOrEmpty(color_profile_name) && color_profile_name != Theme.LastThemeName)
                    HandleThemeColorChanged();
                color_profile_name = Theme.LastThemeName;
            }
            // The flag stops repeated Loaded events from registering the same listener more than
            // once.
            if (!isHasListion)
            {
                // Registers against the theme object current at that moment, through the
                // weak-event manager.
                ThemeColorEventMananger.AddListener(Theme.current, this);
                isHasListion = true;
            }
        }

        /// <summary>
        /// Repaints the content with the selected or static keys according to IsChecked, then
        /// retargets any cached hover animations to the new theme's colours.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            // Any exception is swallowed, for example a theme resource that is not a
            // SolidColorBrush failing the cast, leaving in place whatever was already set before
            // it.
            try
            {
                if (this.Content is ContentControl)
                {
                    ContentControl content = this.Content as ContentControl;
                    if (IsChecked == true)
                    {
                        content.SetBackgroundKey("Brush.WeldalioTag.SelectedBackground");
                        // Only ContentControl content gets a foreground key; Split_Button changes
                        // only its panel background.
                        content.SetForegroundKey("Brush.TextHighlight");
                    }
                    else
                    {
                        content.SetBackgroundKey("TabItem.Static.Background");
                        content.SetForegroundKey("Brush.Text");
                    }
                }
                else if (this.Content is Split_Button)
                {
                    Split_Button content = this.Content as Split_Button;
                    if (IsChecked == true)
                    {
                        content.stackpenl.SetBackgroundKey("Brush.WeldalioTag.SelectedBackground");

                    }
                    else
                    {
                        content.stackpenl.SetBackgroundKey("TabItem.Static.Background");
                    }
                }
                // Animations not yet fetched on a first hover are skipped; they are fetched later
                // from WeldalioTopTabHelper as they stand.
                if (personal_center.instance.GetValue("basic_set/Display/animation") == "true")
                {
                    if (KeyFarmes_Enter != null)
                    {
                        // The enter animation runs from the static colour to the mouse-over
                        // colour, and the leave animation runs the reverse.
                        KeyFarmes_Enter.From = ((SolidColorBrush)Theme.ResourceBrush("TabItem.Static.Background")).Color;
                        KeyFarmes_Enter.To = ((SolidColorBrush)Theme.ResourceBrush("Brush.ControlMouseOver")).Color;
                    }
                    if (KeyFarmes_Leave != null)
                    {
                        KeyFarmes_Leave.From = ((SolidColorBrush)Theme.ResourceBrush("Brush.ControlMouseOver")).Color;
                        KeyFarmes_Leave.To = ((SolidColorBrush)Theme.ResourceBrush("TabItem.Static.Background")).Color;
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Called by the weak-event manager for theme changes; returning true reports the event as
        /// handled.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object source, EventArgs e)
        {
            HandleThemeColorChanged();
            return true;
        }
        private bool isHasListion = false;
    }
}
