/*
 * Provides the login account field: a watermarked text box plus a toggle button in the Tail slot
 * that opens a menu of previously used account names. The menu is rebuilt from
 * NewProtocol.UserRecordHistory on each Loaded event and kept in a local shared by the Loaded and
 * Click handlers, so clicks before the first Loaded open nothing. Choosing an entry goes through
 * UpdateSelect, and an entry's close button removes that record from the history and saves it.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Product.Voyager.BaseControl
{
    /// <summary>
    ///     一个Login中使用的账号区
    /// </summary>
    public class UserNameTextBox : IconInput
    {
        public Weldalio.CompositeControl.WaterMarkTextBox TextBox
        {
            get { return _textBox; }
        }

        public string Text
        {
            get { return TextBox.Text; }
            set { TextBox.Text = value; }
        }

        /// <summary>
        ///     一个下拉菜单的储存按钮
        /// </summary>
        private readonly ToggleButton _button = new()
        {
            Width = 16,
            Margin = new Thickness(0, 0, 3, 2)
        };

        private readonly Weldalio.CompositeControl.WaterMarkTextBox _textBox = new("Product.LoginBox.Password")
        { MaxLength = 24 };

        public UserNameTextBox()
        {
            TextBox.SetMarkContent("账号");

            Tail = new Label
            {
                Padding = ThickNessHelper.zero,
                VerticalAlignment = VerticalAlignment.Bottom,
                VerticalContentAlignment = VerticalAlignment.Bottom,
                Width = 20,
                Content = _button
            };
            this.RepaintByImageKey(TextBox, "DrawingGroup.Account");
            TextBox.VerticalAlignment = VerticalAlignment.Center;
            TextBox.VerticalContentAlignment = VerticalAlignment.Center;
            Name = "Username";

            ContextMenu user_name_drop_menu = null;
            // Runs on every Loaded event, so each rebuild reflects the history at that moment and
            // uses the control's ActualWidth after layout.
            Loaded += (sender, e) =>
            {
                user_name_drop_menu = MakeUserMenu();
            };
            _button.Click += (sender, e) =>
            {
                // Opens only when at least one entry was added; guest records are skipped, so a
                // history holding only guests leaves the button inert.
                if (user_name_drop_menu != null && user_name_drop_menu.Items.Count >= 1)
                {
                    user_name_drop_menu.IsOpen = true;
                }
            };
        }

        private ContextMenu MakeUserMenu()
        {
            const int deletButtonWidth = 95;
            ContextMenu userNameDropMenu = new()
            {
                StaysOpen = true,
                Padding = new Thickness(0, 0, -deletButtonWidth, 0)
            };
            // Records are grouped by the typed name with trailing spaces trimmed, and only the
            // first record of each group is shown, so names differing only in trailing spaces
            // appear once.
            foreach (var userRecord in NewProtocol.UserRecordHistory
                         .GroupBy(it => it.InputedUserName.TrimEnd())
                         .Select(it => it.FirstOrDefault()))
            {
                {
                    if (!userRecord.IsGuest())
                    {
                        var textBlock = new TextBlock { Text = userRecord.InputedUserName };
                        textBlock.SetForegroundKey("BaseBrush.TextHighLight");
                        textBlock.SetBackgroundKey("BaseBrush.Transparent");
                        var closeButton = new TransparentCloseButton
                        {
                            Width = 16,
                            VerticalAlignment = VerticalAlignment.Center,
                            Content = new WeldalioIcon("DrawingGroup.CloseBtn", BrushKeys.C2, BrushKeys.C3)
                        };

                        // Sized from the control's current width less 2; the text block spans both
                        // star columns (1 and 1.5 parts) while the close button sits in the
                        // second, so a long name runs underneath the button.
                        var grid = new Grid { Width = ActualWidth - 2, HorizontalAlignment = HorizontalAlignment.Left };
                        grid.ColumnDefinitions.Add(new ColumnDefinition()
                        { Width = new GridLength(1, GridUnitType.Star) });
                        grid.ColumnDefinitions.Add(new ColumnDefinition()
                        { Width = new GridLength(1.5, GridUnitType.Star) });
                        Grid.SetColumnSpan(textBlock, 2);
                        Grid.SetColumn(closeButton, 1);
                        grid.Children.Add(textBlock);
                        grid.Children.Add(closeButton);

                        // Each item is widened by deletButtonWidth and the menu's right padding is
                        // the same amount negative; change the two together.
                        var menuItem = new MenuItem { InputGestureText = "Enter", Width = grid.Width + deletButtonWidth };
                        // Both this command and a left click on the name call UpdateSelect with
                        // the record captured for this iteration.
                        menuItem.Command = new RelayCommand(t => true, a =>
                        {
                            UpdateSelect(userRecord);
                        });
                        menuItem.Header = grid;
                        userNameDropMenu.Items.Add(menuItem);
                        textBlock.MouseLeftButtonDown += (sender1, e1) => { UpdateSelect(userRecord); };
                        closeButton.Click += (sender2, e2) =>
                        {
                            // Clears the box only if it still shows the deleted name; then the
                            // record leaves the in-memory history, its item leaves the menu, the
                            // history is written to NewProtocol.UserHistoryPath, and the menu
                            // stays open only while items remain.
                            if (userRecord.InputedUserName == TextBox.Text)
                            {
                                TextBox.Text = string.Empty;
                            }
                            NewProtocol.UserRecordHistory.Remove(userRecord);
                            userNameDropMenu.Items.Remove(menuItem);
                            NewProtocol.UserRecordHistory.Save(NewProtocol.UserHistoryPath);
                            userNameDropMenu.IsOpen = userNameDropMenu?.Items?.Count >= 1;
                        };
                    }
                }
            }
            userNameDropMenu.PlacementTarget = this;
            userNameDropMenu.Placement = PlacementMode.Top;
            return userNameDropMenu;
        }

        /// <summary>
        /// Besides filling the box, copies the record's expiry timestamp and password-change prompt
        /// flag into LoginHelpers, then focuses the box with the caret after the last character.
        /// </summary>
        private void UpdateSelect(UserRecord userRecord)
        {
            LoginHelpers.ExpireTimestamp = userRecord.ExpireTimestamp;
            LoginHelpers.ModifyPasswordCue = userRecord.NeetPromptChangePassword;
            TextBox.Text = userRecord.InputedUserName;
            TextBox.Focus();
            TextBox.MoveSelectionToEnd();
        }
    }
}
