/*
 * Shows a volume count followed by a small arrow image, where an integer mask code picks both the
 * arrow drawing and the count's foreground brush key. The drawing is looked up by key from
 * SourceHelper.Current and looked up again when the theme changes. On Loaded the control registers
 * itself once as a weak listener with ThemeColorEventMananger, and ReceiveWeakEvent then reloads
 * the image. Loaded also reloads the image when the theme name differs from the one seen at the
 * previous load. This catches theme changes that were skipped while the control was not visible.
 */
using Weldalio.Sdk.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Sdk;

namespace Module.BigTradeHistory
{
    class VolumeMask : UserControl, System.Windows.IWeakEventListener, IThemeColorChangedInterface
    {
        /// <summary>
        /// Empty until the first load, so that load only records the name and does no reload.
        /// </summary>
        string color_profile_name;
        /// <summary>
        /// Loaded can fire more than once; this flag keeps the listener from being registered
        /// twice.
        /// </summary>
        bool isHasListion;
        /// <summary>
        /// Starting at -1 means a constructor call with mask -1 skips the lookup, leaving no image
        /// and no foreground key set on the label.
        /// </summary>
        int _ImageMask = -1;
        public TextBlock label = new TextBlock(){Width = 50, TextAlignment = TextAlignment.Right};
        Image image = new Image() { Height = 12, Margin = new Thickness(0, 2, 0, 0) };
        string DrawingImageKey = string.Empty;
        public VolumeMask(string count, int mask)
        {
            StackPanel panel = new StackPanel()
            {
                Orientation = Orientation.Horizontal
            };

            string Count = count;
            
            label.Text = Count;

            ImageMask = mask;

            panel.Children.Add(label);
            panel.Children.Add(image);

            this.Loaded += OnThemeColorLoaded;
            this.Content = panel;
        }

        /// <summary>
        /// Returning true reports the event as handled to the weak event manager.
        /// </summary>
        bool System.Windows.IWeakEventListener.ReceiveWeakEvent(Type managerType, object source, EventArgs e)
        {
            HandleThemeColorChanged();//因為绘制图标用Windows.Media.DrawingGroup，但涨跌颜色需要随着主题变化，异常麻烦，所以动态绘制下。
            return true;
        }

        public void OnThemeColorLoaded(object obj, EventArgs e)
        {
            if (this.IsLoaded)
            {
                // A differing name means the theme changed since the last load, and any redraw
                // during that time may have been skipped while hidden.
                if (!string.IsNullOrEmpty(color_profile_name) && color_profile_name != Theme.LastThemeName)
                {
                    HandleThemeColorChanged();
                }

                color_profile_name = Theme.LastThemeName;
            }

            if (!isHasListion)
            {
                // Registration happens even when IsLoaded is false, so the listener can exist
                // before the first real load.
                ThemeColorEventMananger.AddListener(Theme.current, this);
                isHasListion = true;
            }
        }

        public void HandleThemeColorChanged()
        {
            // A hidden control keeps its old image; the name check in OnThemeColorLoaded is what
            // refreshes it later.
            if (!this.IsVisible)
            {
                return;
            }

            image.Source = SourceHelper.Current.GetDrawingImage(DrawingImageKey);
        }

        public int ImageMask
        {
            get { return _ImageMask; }
            // Mapping: 1 gives DataFall with the down arrow, 5 gives DataRise with the rise arrow,
            // -1 gives an empty key with DataWhite, and any other value, e.g. 3, gives the white
            // up arrow with DataWhite.
            set
            {
                // Reassigning the current value skips the lookup and brush change; the store below
                // runs either way.
                if (_ImageMask != value)
                {                     
                    string color_key= BrushKeys.DataWhite;
                    if (value == 1)
                    {
                        color_key = BrushKeys.DataFall;                        
                        DrawingImageKey = "DrawingGroup.TradeDownArrowGreen";
                    }
                    else if (value == 5)
                    {
                        color_key = BrushKeys.DataRise;                        
                        DrawingImageKey = "DrawingGroup.TradeUpArrowRise";
                    }
                    else if (value == -1)
                    {
                        DrawingImageKey = "";
                    }
                    else
                    {                        
                        DrawingImageKey = "DrawingGroup.TradeUpArrowWhite";
                    }

                    // Unlike HandleThemeColorChanged, this reloads the image even while the
                    // control is hidden.
                    image.Source = SourceHelper.Current.GetDrawingImage(DrawingImageKey);
                    label.SetForegroundKey(color_key);
                }
                
                _ImageMask = value;
            }
        }
    }
}
