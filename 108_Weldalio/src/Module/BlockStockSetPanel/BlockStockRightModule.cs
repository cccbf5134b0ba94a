/*
 * Shows the securities of the block selected in the left module as a scrollable list of rows, each
 * with code, name, market and a delete icon. Assigning ReleatedItem drops securities flagged bad,
 * fetches their names through a realtime request and waits for the reply. It then queues the row
 * rebuild on the control's dispatcher. Each rebuild clears the panel first, and a delete click
 * hides its row and removes that security from the block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Application = System.Windows.Application;
using Weldalio.Sdk.Controls.Basic;
using WeldalioSetting = Weldalio.Sdk;

namespace Module.BlockStockSetPanel
{
    internal class BlockStockRightSubItem : UserControl
    {
        private CodeListItem _code_item;
        private TextBlock CodeTextBlock = new TextBlock() { Width = 64 };
        private TextBlock NameTextBlock = new TextBlock() { Width = 100 };
        private TextBlock MarketTextBlock = new TextBlock() { Margin = new Thickness(0, 0, 60, 0) };
        public Label DelLabel = new Label() { Width = 20, HorizontalContentAlignment = HorizontalAlignment.Right , Margin = new Thickness(0, 3, 12, 0), ToolTip = "删除板块股" };
        private DockPanel format_panel = new DockPanel() { LastChildFill = false } ;
        private WeldalioIcon tipImage = new WeldalioIcon("DrawingGroup.WhiteCircleMinus");

        internal BlockStockRightSubItem()
        {
            Padding = new Thickness(6, 2, 6, 2);

            DockPanel.SetDock(CodeTextBlock, Dock.Left);
            CodeTextBlock.SetForegroundKey(WeldalioSetting.BrushKeys.SecurityCode);
            format_panel.Children.Add(CodeTextBlock);
            DockPanel.SetDock(NameTextBlock, Dock.Left);
            NameTextBlock.SetForegroundKey(WeldalioSetting.BrushKeys.SecurityName);
            format_panel.Children.Add(NameTextBlock);
            // DelLabel is added before MarketTextBlock, so among the right-docked children it
            // takes the outer edge; the market text sits just inside it with its 60-pixel right
            // margin.
            DockPanel.SetDock(DelLabel, Dock.Right);
            DelLabel.Content = tipImage;
            tipImage.Width = 14;
            format_panel.Children.Add(DelLabel);
            DockPanel.SetDock(MarketTextBlock, Dock.Right);
            MarketTextBlock.SetForegroundKey(WeldalioSetting.BrushKeys.SecurityMarket);
            format_panel.Children.Add(MarketTextBlock);

            this.Content = format_panel;

        }

        public CodeListItem code_item
        {
            get
            {
                return _code_item;
            }
            set
            {
                // The value must not be null, because its display fields are read straight into
                // the three text blocks; assigning again just overwrites the text.
                _code_item = value;
                CodeTextBlock.Text = value.code_display;
                NameTextBlock.Text = value.name;
                MarketTextBlock.Text = value.market_display;
            }
        }
    }


    
    public class BlockStockRightModule : UserControl
    {
        private BlockStockLeftModuleItem _ReleatedItem;
        private DockPanel MainPanel = new DockPanel();

        public readonly ViewableModule ParentModule;

        public BlockStockRightModule(ViewableModule parent_module)
        {
            ParentModule = parent_module;
            // The scroll viewer and border wrap MainPanel, so long lists scroll vertically while
            // rows are only ever added to MainPanel.
            ScrollViewer sv = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto };

            sv.Content = this.MainPanel;
            Border boder = new Border() { BorderThickness = new Thickness(1) };
            boder.Child = sv;
            boder.SetBorderBrushKey(WeldalioSetting.BrushKeys.HighLight);
            this.Content = boder;
        }

        public BlockStockLeftModuleItem ReleatedItem
        {
            get
            {
                return _ReleatedItem;
            }
            set
            {
                _ReleatedItem = value;
                // A null value only stores null and returns, so the rows of the previous block
                // stay on screen until another block is set.
                if(value == null)
                {
                    return;
                }
                var securities = _ReleatedItem.securities.Where(sec => !sec.IsBad).ToList();

                // With no usable securities the panel is cleared at once and no request is sent.
                if (securities.Count == 0)
                {
                    MainPanel.Children.Clear();
                    return;
                }

                var ret= Task.Run(async () => await WeldalioSetting.NewProtocol.DataCenter.RequestRealtimeV2(securities, new QuoteField[] {QuoteFields.security_name} ));
                // Wait blocks the thread that set the property until the reply arrives.
                ret.Wait();
                var response = ret.Result;
                var result = new RealtimeReplyData(response);
                response.Reset();
                List<CodeListItem> items = new List<CodeListItem>();
                foreach (var d in result.data)
                {
                    FieldValue field_value;
                    // A security whose reply lacks a name field gets no row, so the list can be
                    // shorter than securities.
                    if(d.Value.TryGetValue(QuoteFields.security_name,out field_value))
                    {
                        items.Add(new CodeListItem(d.Key.Market.ToString(), d.Key.Code.ToString(), field_value.ToString(), d.Key.Code.ToString()));
                    }
                }
                // BeginInvoke queues the rebuild at Send priority instead of running it here, so
                // it happens after this setter has returned.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Send, (Action)(() => fill_options_from_code_list_items(new CodeListReplyData(items), string.Empty)));
            }
        }

        private void fill_options_from_code_list_items(CodeListReplyData reply, string query_key)
        {
            // 清理
            this.MainPanel.Children.Clear();
            var owner = _ReleatedItem;
            foreach (var code_item in reply.data )
            {
                BlockStockRightSubItem option_item = new BlockStockRightSubItem() { code_item = code_item };

                option_item.DelLabel.MouseDown += async (sender, e) =>
                {
                    // Hidden keeps the row's layout space, so a gap stays in the list until the
                    // next rebuild clears the panel.
                    option_item.Visibility = Visibility.Hidden;
                    // Removes from the group held when the click happens, which may differ from
                    // the group that built this row; with no group held, the building group is used.
                    (_ReleatedItem ?? owner)?.RemoveSecurity(new Security(option_item.code_item.market_str, option_item.code_item.code));
                };
                this.MainPanel.Children.Add(option_item);
                // Each row docks Top in turn, so rows stack in the order of reply.data.
                DockPanel.SetDock(option_item, Dock.Top);
            }
        }
    }
}
