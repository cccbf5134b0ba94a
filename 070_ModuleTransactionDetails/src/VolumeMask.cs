/*
 * Shows a count label followed by a small direction arrow whose drawing and label colour are
 * chosen by an integer mask. The control listens weakly for theme colour changes and reloads the
 * arrow drawing by its stored resource key, deferring the reload while hidden until it becomes
 * visible again.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Theme = Weldalio.UI.Theme;
using Weldalio.UI.Controls;

namespace Module.TransactionDetails
{
    class VolumeMask : UserControl, IWeakEventListener
    {
        public TextLabel label = new TextLabel()
        {
            TextPadding = new Thickness(0)
        };
        Image image = new Image()
        {
            Height = 12,
            Margin = new Thickness(0, 2, 0, 0),
            VerticalAlignment = System.Windows.VerticalAlignment.Center
        };
        /// <summary>
        /// Resource key of the current arrow drawing, set by the ImageMask setter and reused
        /// whenever the drawing is reloaded.
        /// </summary>
        private string DrawingImageKey = string.Empty;
        /// <summary>
        /// Set when a theme change arrives while the control is hidden, and consumed by the
        /// IsVisibleChanged handler.
        /// </summary>
        private bool _reloadPending;
        public VolumeMask(string count, int mask)
        {            
            var sp = new StackPanel()
            {
                Orientation = Orientation.Horizontal
            };
            var c = count;
            label.Text = c;
            // Because _ImageMask starts at -1, passing -1 here changes nothing and leaves the
            // control without an arrow.
            ImageMask = mask;
            sp.Children.Add(label);
            sp.Children.Add(image);
            ThemeColorEventMananger.AddListener(Theme.current, this);
            this.IsVisibleChanged += (sender, e) =>
            {
                if (IsVisible && _reloadPending)
                {
                    _reloadPending = false;
                    image.Source = SourceHelper.Current.GetDrawingImage(DrawingImageKey);
                }
            };
            this.Content = sp;
        }

        
        #region IWeakEventListener 成员

        /// <summary>
        /// Hidden controls defer the redraw until they are shown again.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object source, EventArgs e)
        {
            if (!IsVisible)
            {
                _reloadPending = true;
                // Returning true tells the weak event manager the event was handled.
                return true;
            }            
            image.Source = SourceHelper.Current.GetDrawingImage(DrawingImageKey);            
            return true;
        }

        #endregion

        private int _ImageMask = -1;
        public int ImageMask
        {
            get { return _ImageMask; }
            set
            {
                if (_ImageMask != value)
                {
                    var colorkey = "Brush.Plain";
                    // A mask of 1 picks the down arrow with the fall brush; any value other than 1
                    // and -1 picks the up arrow with the rise brush.
                    if (value == 1)
                    {
                        DrawingImageKey = "DrawingGroup.TradeDownArrowGreen";
                        colorkey = "Brush.Fall";
                    }
                    else
                    {
                        DrawingImageKey = "DrawingGroup.TradeUpArrowRise";
                        colorkey = "Brush.Rise";
                    }

                    // -1 clears the arrow and returns early, so the label keeps its previous
                    // colour.
                    if (value == -1)
                    {
                        DrawingImageKey = "";
                        image.Source = null;
                        _ImageMask = value;
                        return;
                    }                    
                    label.SetForegroundKey(colorkey);
                    image.Source = SourceHelper.Current.GetDrawingImage(DrawingImageKey);
                }
                _ImageMask = value;
            }
        }
    }
}
