/*
 * Builds a borderless caption button whose icon is chosen from a static table by its button type.
 * The ButtonType setter does the setup: its first assignment looks up the type's default icon key
 * in ContentKeys and calls SetContentIcon. SetContentIcon builds the icon and stores it both as
 * Content and in the icon field that Icon returns. SetContentIcon is public so callers can swap
 * the icon later, as the button group does when the window state changes.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.CompositeControl
{
    public class FlightSystemButton : Weldalio.UI.Controls.FlightTransparentButton
    {
        /// <summary>
        /// Resource keys of the drawing groups the icons render; the button group reuses
        /// RestoreIconKey and MaximizeIconKey when it swaps the maximize icon.
        /// </summary>
        public static readonly string MinimizeIconKey = "DrawingGroup.MinBtn";
        public static readonly string MaximizeIconKey = "DrawingGroup.MaxBtn";
        public static readonly string RestoreIconKey = "DrawingGroup.RestoreBtn";
        public static readonly string CloseIconKey = "DrawingGroup.CloseBtn";

        /// <summary>
        /// One row of the icon table: a button type with its default icon key, plus a window state
        /// paired with the key for that state.
        /// </summary>
        internal class ContentPair
        {
            internal FlightSystemButtonType ButtonType;
            internal WindowState State;
            internal string DefaultContentKey;
            internal string ChangedContentKey;

            internal ContentPair(FlightSystemButtonType button_type, string default_content_key, WindowState changed_state, string state_changed_content_key)
            {
                this.ButtonType = button_type;

                this.DefaultContentKey = default_content_key;
                this.State = changed_state;
                this.ChangedContentKey = state_changed_content_key;
            }
        }

        /// <summary>
        /// Holds one entry per concrete button type; Unknown has no entry, so looking it up finds
        /// nothing.
        /// </summary>
        static readonly List<ContentPair> ContentKeys = new List<ContentPair>() {
            new ContentPair(FlightSystemButtonType.Minimize, MinimizeIconKey, WindowState.Minimized, RestoreIconKey),
            new ContentPair(FlightSystemButtonType.Maximize, MaximizeIconKey, WindowState.Maximized, RestoreIconKey),
            new ContentPair(FlightSystemButtonType.Close, CloseIconKey, WindowState.Normal, CloseIconKey)
        };
        /// <summary>
        /// Unknown marks a button whose type has not been set yet; the setter relies on this to
        /// accept only the first assignment.
        /// </summary>
        private FlightSystemButtonType _button_type = FlightSystemButtonType.Unknown;

        private Weldalio.UI.Controls.WeldalioIcon icon;

        public FlightSystemButton()
        {
            this.SetResourceReference(StyleProperty, typeof(Weldalio.UI.Controls.FlightTransparentButton));
            this.SetResourceReference(FontFamilyProperty, UI.FontKeys.Family);
            this.SetFontSizeKey(UI.FontKeys.Biggest);
            this.MinHeight = 30;
            this.MinWidth = 30;
            this.BorderThickness = new Thickness(0);
            this.Padding = new Thickness(0);
        }

        public Weldalio.UI.Controls.WeldalioIcon SetContentIcon(string content_key)
        {
            // The icon is sized to the button's 30 by 30 minimum, and 7 padding on each side
            // leaves a 16 by 16 area for the drawing.
            var content = new Weldalio.UI.Controls.WeldalioIcon(content_key, "Brush.Icon", UI.BrushKeys.F1);
            content.Width = this.MinWidth;
            content.Height = this.MinHeight;
            content.BorderThickness = new Thickness(0);
            content.Padding = new Thickness(7);
            this.Content = content;
            this.icon = content;
            return content;
        }

        public Weldalio.UI.Controls.WeldalioIcon  Icon
        {
            get { return this.icon;}
        }

        public FlightSystemButtonType ButtonType
        {
            get { return _button_type; }
            set
            {
                // Only the first assignment takes effect; later ones are silently ignored, so a
                // button's type and starting icon are fixed once chosen.
                if (this._button_type == FlightSystemButtonType.Unknown)
                {
                    this._button_type = value;
                    // First throws InvalidOperationException when the value has no table entry,
                    // for example Unknown.
                    var content_key = ContentKeys.First(sc => sc.ButtonType == value).DefaultContentKey;
                    this.icon = SetContentIcon(content_key);
                    // Only the close button gets a hover style: on each mouse enter the handler
                    // swaps its style resource to the FlightCloseButton entry.
                    if (value == FlightSystemButtonType.Close)
                    {
                        this.MouseEnter += (sender, e) =>
                        {
                            this.SetResourceReference(Control.StyleProperty, "FlightCloseButton");
                        };
                    }
                }
            }
        }
    }
}
