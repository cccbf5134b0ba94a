/*
 * Builds one clickable WPF row for an indicator card in a creation list, showing an install star,
 * the display name with an optional category badge, the author, and edit and delete buttons.
 * Clicking the star or any part of the row outside the edit and delete buttons toggles
 * installation through UpdateIndicator, which hands the card to
 * IndicatorUpdateHelper.UpdateIndicatorList under the SHSZ layout key. After an install or
 * uninstall the row calls the optional SetUpHappended callback, clears the candle cache and
 * refreshes the star; only the success and main-indicator-limit outcomes call the callback. The
 * row never writes _card.isSetup itself, so UpdateStar and the hover colors only re-read whatever
 * value the card holds after the update call. Deleting is left to the owner's delegate, and edit,
 * install and uninstall each send an action report through WeldalioBratenor.
 */
using IntallType = Weldalio.Widgets.IntallType;
using PageNames = Weldalio.Context.Misc.PageNames;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using BratenorInputDevice = Weldalio.Sdk.BratenorInputDevice;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using BratenorBurying = Weldalio.Sdk.BratenorBurying;
using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Context;
using Weldalio.Sdk;
using Weldalio.Sdk.Common;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Sdk.Tip;
using Weldalio.Util;
using Weldalio.ContextImpl;
using static Weldalio.UI.Theme;

namespace Weldalio.DataVisualization.Component
{
    public class MyCreationListItem : Grid
    {
        // 私有字段
        private IndexCard _card;
        private WeldalioWindow _root;
        private Action<IndexCard> _onDelete;
        private WeldalioIconButton _starIconButton;
        /// <summary>
        /// Optional; when null, install and uninstall still run but nobody is notified, and every
        /// call passes null and false as the last two arguments.
        /// </summary>
        private SetUpHappended _setUpHappended;

        // 构造函数：创建我的创作列表项
        public MyCreationListItem(IndexCard card, WeldalioWindow root, Action<IndexCard> onDelete, SetUpHappended setUpHappended = null)
        {
            _card = card;
            _root = root;
            _onDelete = onDelete;
            _setUpHappended = setUpHappended;

            // 初始化容器样式
            this.Height = 40;
            this.Margin = new Thickness(0, 2, 0, 2);
            this.SetBackgroundKey(BrushKeys.F2);

            // 定义列宽和对齐方式
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            // A fixed 40px star column and an 80px operations column, with the rest split 6:3
            // between name and author; at 520px total, 400px remain, giving about 267px for the
            // name and 133px for the author.
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(6, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });

            // 添加相关子元素
            _starIconButton = new WeldalioIconButton
            {
                GeometryKey = "DrawingGroup.Index.Starts",
                Width = 16,
                Height = 16,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
            };
            // Called before the Click handler is attached so the star starts in the color that
            // matches the card's current isSetup value.
            UpdateStar();
            _starIconButton.Click += OnStarIconClick;
            this.Children.Add(_starIconButton);
            Grid.SetColumn(_starIconButton, 0);

            var namePanel = new WrapPanel { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 8, 0) };
            var indexNameTextBlock = new TextBlock
            {
                Text = Weldalio.Sdk.Common.DisplayUtils.ProcessIndexNameForDisplay(card.index_name),
                VerticalAlignment = VerticalAlignment.Center,
                FontSize = Fonts.Small,
                TextTrimming = TextTrimming.CharacterEllipsis,
                MaxWidth = 200,
                ToolTip = Weldalio.Sdk.Common.DisplayUtils.ProcessIndexNameForDisplay(card.index_name)
            }.SetForegroundKey(BrushKeys.C1);
            namePanel.Children.Add(indexNameTextBlock);
            string categoryText = "";
            System.Windows.Media.Brush borderColor = null;
            // The badge needs a non-null Tags list, but its text and color come from Model alone:
            // "overlay" gets the first label with a Red4 border, and every other value gets the
            // second label with a Blue4 border.
            if (card.Tags != null)
            {
                categoryText = _card.Model == "overlay" ?
                    Languages.GetCurrentLanguageText("主图", false, false) :
                    Languages.GetCurrentLanguageText("副图", false, false);
                borderColor = _card.Model == "overlay" ?
                    Brushes[BrushKeys.Red4] : Brushes[BrushKeys.Blue4];
            }


            // With null Tags, categoryText stays empty and no badge is added, so the name panel
            // holds only the trimmed name.
            if (!string.IsNullOrEmpty(categoryText))
            {
                var border = new Border
                {
                    BorderBrush = borderColor,
                    BorderThickness = new Thickness(1),
                    CornerRadius = new CornerRadius(2),
                    Padding = new Thickness(8, 0, 8, 0),
                    VerticalAlignment = VerticalAlignment.Center,
                    Height = 17,
                    Margin = new Thickness(8, 0, 0, 0)
                };
                var textBlock = new TextBlock
                {
                    Text = categoryText,
                    VerticalAlignment = VerticalAlignment.Center,
                    FontSize = Fonts.Smaller,
                    Height = 17
                }.SetForegroundKey(BrushKeys.Gray8);
                border.Child = textBlock;

                namePanel.Children.Add(border);

            }


            this.Children.Add(namePanel);
            Grid.SetColumn(namePanel, 1);

            // A blank or whitespace-only author falls back to the current user's name, so the
            // author column shows a name whenever that lookup returns one.
            var author = string.IsNullOrWhiteSpace(_card.Author) ? Helpers.GetCurUserName() : _card.Author;
            var authorTextBlock = new TextBlock
            {
                Text = author,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                FontSize = Fonts.Small
            }.SetForegroundKey(BrushKeys.Gray8);
            this.Children.Add(authorTextBlock);
            Grid.SetColumn(authorTextBlock, 2);
            var operationPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };

            var editIcon = new WeldalioIconButton
            {
                GeometryKey = "DrawingGroup.Tool.Edit",
                Margin = new Thickness(0, 0, 8, 0)
            };

            // The edit lookup uses IndexId whether or not the card is a Pine script, unlike
            // UpdateIndicator, which looks up a script only for Pine-script cards.
            editIcon.Click += (s, e) =>
            {
                OpenQuotePageRightEventArgs ca = new OpenQuotePageRightEventArgs();
                IPineScript outCustomScript;
                // The edit handler returns when the lookup finds no script, otherwise it reads ID
                // and Name from it.
                outCustomScript = PineScriptManagerImpl.GetInstance().GetScriptByID(_card.IndexId);
                if (outCustomScript == null)
                    return;

                ca.UniqueId = outCustomScript.ID;
                ca.IndicatorName = outCustomScript.Name;
                ca.Operation = OpenQuotePageRightEventArgs.Action.Edit;

                ConsoleCommands.OpenQuotePageRightPageCommand.command
                    .Execute(ca, Application.Current.MainWindow);
                // Handled is set only on the path that opened the edit page; the early return
                // above leaves the click unhandled.
                e.Handled = true;
                WeldalioBratenor.Current.SendActionRightNow(25073, PageNames.QuotationPage, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None,
                    "indexstore", "mycreation", Weldalio.Sdk.Common.DisplayUtils.ProcessIndexNameForDisplay(_card.index_name), "edit");
            };
            operationPanel.Children.Add(editIcon);

            var deleteIcon = new WeldalioIconButton
            {
                GeometryKey = "DrawingGroup.Delete",
            };

            deleteIcon.Click += (s, e) =>
            {
                // The row does not remove itself; the owner's delegate receives the card and
                // decides what deletion means, and with no delegate the click does nothing except
                // mark the event handled.
                _onDelete?.Invoke(_card);
                e.Handled = true;
            };
            operationPanel.Children.Add(deleteIcon);

            this.Children.Add(operationPanel);
            Grid.SetColumn(operationPanel, 3);

            // 添加鼠标事件
            this.MouseEnter += (s, e) =>
            {
                this.SetBackgroundKey(BrushKeys.T1);
                // On hover an installed card keeps T4, while an uninstalled card's star goes from
                // Transparent to C3, so it becomes visible only under the pointer.
                _starIconButton.SetForegroundKey(_card.isSetup ? BrushKeys.T4 : BrushKeys.C3);
            };

            this.MouseLeave += (s, e) =>
            {
                this.SetBackgroundKey(BrushKeys.F2);
                // UpdateStar hides the star again for uninstalled cards by restoring Transparent.
                UpdateStar();
            };
            this.PreviewMouseLeftButtonDown += (s, e) =>
            {
                // This tunnelling handler runs before any child sees the press, including the star
                // button, so any press outside the edit and delete buttons toggles installation,
                // and OnStarIconClick marks the mouse event handled on every path.
                if (editIcon.IsMouseOver || deleteIcon.IsMouseOver)
                    return;
                OnStarIconClick(s, e);
            };
        }

        /// <summary>
        /// Branches on the card's current isSetup: installed cards are uninstalled and uninstalled
        /// ones installed. A failed uninstall shows nothing and leaves the star as it was. A failed
        /// install shows a tip and refreshes the star, and only full success sends the report
        /// action.
        /// </summary>
        private void OnStarIconClick(object sender, RoutedEventArgs e)
        {
            if (_card.isSetup)
            {
                var result = UpdateIndicator(_card, false);
                if (result == IndicatorUpdateHelper.UpdateResult.Success)
                {
                    // Notifies the owner before clearing the cache, so the callback runs while the
                    // candle cache still holds its old entries.
                    _setUpHappended?.Invoke(new SetStruct
                    {
                        IndexID = _card.IndexId,
                        IndexName = _card.index_name,
                        intallType = IntallType.Uninstall,
                    }, null, false);
                    // Candle data is cached per indicator configuration, so it is cleared after
                    // the indicator list changes, both here and after a successful install.
                    IndicatorConfigManager.Instance.ClearCandleCache();

                    UpdateStar();
                    WeldalioBratenor.Current.SendActionRightNow(25073, PageNames.QuotationPage, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None,
                        "indexstore", "mycreation", Weldalio.Sdk.Common.DisplayUtils.ProcessIndexNameForDisplay(_card.index_name), "uninstall");
                }
            }
            else
            {
                var result = UpdateIndicator(_card, true);

                if (result == IndicatorUpdateHelper.UpdateResult.MainIndicatorLimitExceeded)
                {
                    // Reaching the main-indicator limit shows a localized tip key, yet still calls
                    // the callback with Install; the cache is left untouched and no report action
                    // is sent.
                    TippBox.Show("Common.TipBox.MainReachMaxIndexNum", _root, System.Windows.Controls.Primitives.PlacementMode.Center, 2);
                    _setUpHappended?.Invoke(new SetStruct
                    {
                        IndexID = _card.IndexId,
                        IndexName = _card.index_name,
                        intallType = IntallType.Install,
                    }, null, false);
                    UpdateStar();
                    e.Handled = true;
                    return;

                }

                if (result != IndicatorUpdateHelper.UpdateResult.Success)
                {

                    // Any other non-success result, after the limit case has been ruled out, shows
                    // a failure tip built by concatenating the display name into fixed text, with
                    // no callback.
                    TippBox.Show("", "安装" + Weldalio.Sdk.Common.DisplayUtils.ProcessIndexNameForDisplay(_card.index_name) + "指标失败", _root, System.Windows.Controls.Primitives.PlacementMode.Center, 2);

                    UpdateStar();
                    e.Handled = true;
                    return;
                }
                _setUpHappended?.Invoke(new SetStruct
                {
                    IndexID = _card.IndexId,
                    IndexName = _card.index_name,
                    intallType = IntallType.Install,
                }, null, false);
                IndicatorConfigManager.Instance.ClearCandleCache();
                UpdateStar();
                // The success tip comes after the callback, cache clear and star refresh.
                TippBox.Show("", "安装" + Weldalio.Sdk.Common.DisplayUtils.ProcessIndexNameForDisplay(_card.index_name) + "指标成功", _root, System.Windows.Controls.Primitives.PlacementMode.Center, 2);
                WeldalioBratenor.Current.SendActionRightNow(25073, PageNames.QuotationPage, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None,
                    "indexstore", "mycreation", Weldalio.Sdk.Common.DisplayUtils.ProcessIndexNameForDisplay(_card.index_name), "install");

            }
            e.Handled = true;
        }
        /// <summary>
        /// The star's color comes only from _card.isSetup: T4 when installed, Transparent
        /// otherwise, which hides the icon until hover.
        /// </summary>
        public void UpdateStar()
        {
            if (_card.isSetup)
            {
                _starIconButton.SetForegroundKey(BrushKeys.T4);
            }
            else
            {
                _starIconButton.SetForegroundKey(BrushKeys.Transparent);
            }
        }
        /// <summary>
        /// Static and shared by both branches of OnStarIconClick; isAdd true installs and false
        /// uninstalls, and the layout key is always SHSZ.
        /// </summary>
        static IndicatorUpdateHelper.UpdateResult UpdateIndicator(IndexCard card, bool isAdd)
        {
            IPineScript outCustomScript = null;
            if (card.IsPineScript)
            {
                // Non-Pine-script cards pass a null script, and the null-conditional call also
                // yields null when no manager instance is returned.
                outCustomScript = PineScriptManagerImpl.GetInstance()?.GetScriptByID(card.IndexId);
            }
            return IndicatorUpdateHelper.UpdateIndicatorList(card.IndexId,
                card.index_name, outCustomScript, isAdd,
                QuotationLayoutKeys.SHSZ);
        }
    }
}
