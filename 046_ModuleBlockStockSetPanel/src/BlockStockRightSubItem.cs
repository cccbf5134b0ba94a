/*
 * Builds the right-hand panel of a block stock editor, plus a title bar with add and import
 * buttons. When a left-module item is assigned, the panel drops that item's bad securities, asks
 * the data provider for the names of the rest, and rebuilds one row per returned security on the
 * UI thread. Each row shows code, name and market, and has a delete icon. Clicking the icon hides
 * the row and removes the security from the assigned item. Only one name request is held at a
 * time: each new assignment cancels the previous one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using Weldalio.UI.Controls;
using CodeListItem = Weldalio.Core.CodeListItem;
using Weldalio.Core;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using CodeListReplyData = Weldalio.Sdk.Quotes.CodeListReplyData;

namespace Module.BlockStockSetPanel
{
    /// <summary>
    /// A single security row; its texts stay empty until code_item is set.
    /// </summary>
    class BlockStockRightSubItem : UserControl
    {
        CodeListItem _code_item;

        private TextBlock CodeTextBlock = new TextBlock { Width = 64 };
        private TextBlock NameTextBlock = new TextBlock { Width = 100 };
        private TextBlock MarketTextBlock = new TextBlock { Margin = new Thickness(0, 0, 60, 0) };
        /// <summary>
        /// Public so the owning panel can attach the delete handler to it.
        /// </summary>
        public Label DelLabel = new Label//删除按钮
        {
            Width = 20,
            HorizontalContentAlignment = HorizontalAlignment.Right,
            Margin = new Thickness(0, 3, 12, 0),
            ToolTip = "删除板块股",
        };

        private DockPanel format_panel = new DockPanel { LastChildFill = false };

        WeldalioIcon tipImage = new WeldalioIcon("DrawingGroup.WhiteCircleMinus");

        internal BlockStockRightSubItem()
        {
            this.Padding = new Thickness(6, 2, 6, 2);

            DockPanel.SetDock(CodeTextBlock, Dock.Left);
            TextBlockExtension.SetForegroundKey(CodeTextBlock, "Brush.SecurityCode");
            format_panel.Children.Add(CodeTextBlock);

            DockPanel.SetDock(NameTextBlock, Dock.Left);
            TextBlockExtension.SetForegroundKey(NameTextBlock, "Brush.SecurityName");
            format_panel.Children.Add(NameTextBlock);

            // Both right-docked children are added in order, so the delete icon sits at the far
            // right and the market text sits just left of it; LastChildFill is false, so no child
            // stretches.
            DockPanel.SetDock(DelLabel, Dock.Right);
            DelLabel.Content = tipImage;
            tipImage.Width = 14;
            format_panel.Children.Add(DelLabel);

            DockPanel.SetDock(MarketTextBlock, Dock.Right);
            TextBlockExtension.SetForegroundKey(MarketTextBlock, "Brush.SecurityMarket");
            format_panel.Children.Add(MarketTextBlock);

            this.Content = format_panel;
        }

        public CodeListItem code_item
        {
            get { return _code_item; }
            // Copies the item's display fields into the three text blocks; a null value throws
            // here because its members are read.
            set
            {
                _code_item = value;
                CodeTextBlock.Text = value.code_display;
                NameTextBlock.Text = value.name;
                MarketTextBlock.Text = value.market_display;
            }
        }
    }

    public class BlockStockRightModule : UserControl
    {
        DockPanel MainPanel = new DockPanel();
        BlockStockLeftModuleItem _ReleatedItem;

        public readonly ViewableModule ParentModule;

        public BlockStockRightModule(ViewableModule parent_module)
        {
            this.ParentModule = parent_module;

            ScrollViewer scrollViewer = new ScrollViewer
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                Content = MainPanel
            };

            Border border = new Border { BorderThickness = new Thickness(1), Child = scrollViewer };
            BorderExtension.SetBorderBrushKey(border, "Brush.HighLight");
            this.Content = border;
        }

        public BlockStockLeftModuleItem ReleatedItem
        {
            get { return _ReleatedItem; }
            set
            {
                // The value is stored before the null check, so assigning null only clears the
                // reference and leaves the current rows and any pending request as they are.
                _ReleatedItem = value;

                if (value == null) { return; }

                List<Security> securities = _ReleatedItem.securities.Where(sec => !sec.IsBad).ToList();

                // With no usable securities, the pending request is cancelled and the list is
                // emptied instead of sending an empty request.
                if (securities.Count <= 0)
                {
                    data_requestor?.Cancel();
                    data_requestor = null;
                    MainPanel.Children.Clear();
                    return;
                }
                else
                {
                    // The earlier request is cancelled first, so data_requestor only ever refers
                    // to the latest request.
                    data_requestor?.Cancel();
                    data_requestor = null;

                    var realtimeReq = new RealtimeRequestArgs(securities, new List<QuoteField> {
                    QuoteField.security_name
                });

                    data_requestor = DataService.Current.Provider.SendRequest(realtimeReq);

                    // A reply produces one CodeListItem for each security that returned a name;
                    // securities with no security_name value get no row.
                    data_requestor.RequestReplied((_, data) =>
                    {
                        var realtimeReply = data as RealtimeReplyData;
                        List<CodeListItem> List = new List<CodeListItem>();
                        foreach (var kv in realtimeReply.data)
                        {
                            FieldValue name;
                            if (kv.Value.TryGetValue(QuoteField.security_name, out name))
                            {
                                List.Add(new CodeListItem(kv.Key.Market.ToString(), kv.Key.Code.ToString(),
                                    name.ToString(), kv.Key.Code.ToString()));
                            }
                        }
                        // The panel is rebuilt through the control's Dispatcher at Send, the
                        // highest normal dispatcher priority, not directly inside the reply
                        // callback.
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send,
                            new Action(() =>
                            {
                                fill_options_from_code_list_items(new CodeListReplyData(List), String.Empty);
                            }));
                    });

                }
            }

        }
        #region Fill Methods
        /// <summary>
        /// Clears all rows, then adds one row per item docked to the top, so rows stack in the
        /// order the reply lists them.
        /// </summary>
        private void fill_options_from_code_list_items(CodeListReplyData reply, string query_key)
        {
            MainPanel.Children.Clear();

            foreach (var code_item in reply.data)
            {
                BlockStockRightSubItem option_item = new BlockStockRightSubItem { code_item = code_item };
                // The row is collapsed rather than taken out of the panel. The removal goes to
                // whatever _ReleatedItem holds at click time, rebuilding the Security from the
                // row's stored market and code.
                option_item.DelLabel.MouseDown += (sender, e) =>
                {
                    option_item.Visibility = Visibility.Collapsed;
                    _ReleatedItem.RemoveSecurity(new Security((Market)option_item.code_item.market, new Code(option_item.code_item.code)));
                };
                MainPanel.Children.Add(option_item);
                DockPanel.SetDock(option_item, Dock.Top);
            }
        }

        #endregion

        #region Data
        /// <summary>
        /// Kept between assignments so the next ReleatedItem assignment can cancel it.
        /// </summary>
        Requestor data_requestor;
        #endregion

    }

    /// <summary>
    /// Title bar: a caption docked left and an inner panel on the right that holds the add and
    /// import buttons.
    /// </summary>
    class BlockStockManagerTitleBar : UserControl
    {
        DockPanel MainPanel = new DockPanel { LastChildFill = false };
        Button addStockButton = new Button
        {
            Height = 20,
            Width = 40,
            Margin = new Thickness(6, 0, 0, 0),
            ToolTip = "添加板块股",
        };
        public Button importButton;

        public BlockStockManagerTitleBar()
        {
            Label tipLabel = new Label { Content = "已添加板块股", Margin = new Thickness(0) };
            ContentControlExtension.SetForegroundKey(tipLabel, "Brush.Text");//tipLabel的设置

            importButton = CreateImportButton();

            ControlExtension.SetFontSizeKey(addStockButton, "7");
            DockPanel panel = new DockPanel { LastChildFill = false };
            panel.Children.Add(addStockButton);
            panel.Children.Add(importButton);
            // Both buttons dock right in add-then-import order, so the add button sits at the far
            // right and the import button sits to its left; the add button's left margin gives a
            // 6-unit gap between them.
            DockPanel.SetDock(addStockButton, Dock.Right);
            DockPanel.SetDock(importButton, Dock.Right);

            MainPanel.Children.Add(tipLabel);
            MainPanel.Children.Add(panel);
            DockPanel.SetDock(panel, Dock.Right);
            DockPanel.SetDock(tipLabel, Dock.Left);

            addStockButton.Content = "添加";

            this.Content = MainPanel;
        }

        /// <summary>
        /// The button is exposed so the owner can attach its own click handling; importButton is
        /// likewise public.
        /// </summary>
        public Button AddButton
        {
            get { return addStockButton; }
        }
        /// <summary>
        /// Each call returns a new button. The constructor keeps the one it creates in
        /// importButton, and that button is the one placed in the bar.
        /// </summary>
        public Button CreateImportButton()
        {
            Button button = new Button
            {
                Content = "导入",
                Height = 20,
                Width = 40,
                ToolTip = "导入板块股",
            };
            ControlExtension.SetFontSizeKey(button, "7");
            button.Visibility = Visibility.Visible;
            button.Margin = new Thickness(0);
            return button;
        }

    }
}
