/*
 * Builds a phone-number entry row in a DockPanel: a region-code label defaulting to "+86", a
 * toggle button, a thin divider, a watermarked text box limited to 24 characters and a second
 * toggle, added in that order. A region-code context menu is built when the control loads.
 * Clicking the phone toggle opens that menu below the control whenever it has items. Choosing an
 * item copies its header into the region label. Text reads and writes only the text box, so the
 * region code is never part of the value.
 */
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.CompositeControl;


namespace Product.Voyager.BaseControl
{
    class TelephoneTextBox : UserControl
    {
        public TextBlock phoneRegion;
        public WaterMarkTextBox TextBox;
        ToggleButton phoneButton;
        ToggleButton recordButton;//录音

        public TelephoneTextBox()
        {
            #region 模板们
            // The region label starts at "+86" and changes only when a menu item is clicked.
            phoneRegion = new TextBlock()
            {
                Text = "+86",
                Height = 18,
                FontSize = 13
            };

            // The box takes up to 24 characters and has a fixed 138-pixel width.
            TextBox = new WaterMarkTextBox("Product.LoginBox.Password")
            {
                MaxLength = 24,
                Height = 18,
                Width = 138
            };

            phoneButton = new ToggleButton
            {
                Width = 16,
                Margin = new Thickness(2, 0, 2, 2),
                Height = 18
            };
            recordButton = new ToggleButton
            {
                Width = 16,
                Margin = new Thickness(2, 0, 2, 2),
                Height = 18
            };
            #endregion

            TextBox.SetMarkContent("请输入手机号");
            TextBox.VerticalAlignment = VerticalAlignment.Center;
            TextBox.VerticalContentAlignment = VerticalAlignment.Center;
            // tb_assist is recoloured with the tip brush, so the watermark hint uses the login tip
            // colour.
            TextBox.tb_assist.SetForegroundKey("BaseBrush.Login.Foreground.Tip");

            this.Name = "Username";
            ContextMenu user_name_drop_menu = null;
            // The menu is built on Loaded, not in the constructor, so clicking the toggle before
            // the control loads does nothing because the menu is still null.
            this.Loaded += (sender, e) =>
            {
                user_name_drop_menu = MakeUserMenu();
            };
            // The menu needs at least one item to open; MakeUserMenu always adds one, so after
            // loading this check only guards the null case.
            phoneButton.Checked += (sender, e) =>
            {
                if (user_name_drop_menu != null && user_name_drop_menu.Items.Count >= 1)
                {
                    user_name_drop_menu.IsOpen = true;
                }

            };
            // Unchecked opens the menu too, so every click of the toggle opens it whatever the
            // toggle state.
            phoneButton.Unchecked += (sender, e) =>
            {
                if (user_name_drop_menu != null && user_name_drop_menu.Items.Count >= 1)
                {
                    user_name_drop_menu.IsOpen = true;
                }
            };


            TextBox.IntegrateInto();
            var dock = new DockPanel();
            dock.AddChild(phoneRegion);
            dock.AddChild(phoneButton);


            // A 1-pixel-wide Label with the border brush as background serves as the vertical
            // divider between the region part and the number.
            var divider = new Label()
            {
                Width = 1,
                Height = 20,
                Margin = new Thickness(1, 0, 1, 0)
            };
            divider.SetBackgroundKey("BaseBrush.Border");
            dock.AddChild(divider);


            dock.AddChild(TextBox);
            dock.AddChild(recordButton);

            Content = dock;
        }

        /// <summary>
        /// Only the number typed in the text box is returned; callers needing the region code must
        /// read phoneRegion.Text themselves.
        /// </summary>
        public string Text
        {
            get { return TextBox.Text; }
            set
            {
                TextBox.Text = value;
            }
        }
        /// <summary>
        /// Builds a new menu on every call, currently with the single "+86" entry.
        /// </summary>
        private ContextMenu MakeUserMenu()
        {
            ContextMenu user_name_drop_menu = new ContextMenu();
            var menu_item = new MenuItem();
            menu_item.Header = "+86";

            // The handler reads back the item's Header, so clicking this entry sets the label to
            // "+86".
            menu_item.Click += (sender1, e1) =>
            {
                phoneRegion.Text = menu_item.Header.ToString();
            };

            menu_item.SetForegroundKey("BaseBrush.TextHighLight");
            user_name_drop_menu.Items.Add(menu_item);



            // Anchored to the whole control with bottom placement, so the menu drops down below
            // the row.
            user_name_drop_menu.PlacementTarget = this;
            user_name_drop_menu.Placement = PlacementMode.Bottom;
            return user_name_drop_menu;
        }
    }

}
