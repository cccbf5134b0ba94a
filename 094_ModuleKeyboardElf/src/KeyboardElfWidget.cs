/*
 * Provides a keyboard-driven search popup: keys pressed in the widget are steered into an
 * upper-casing input box, whose changes run a code-list query or reuse a cached reply and rebuild
 * the list from shortcut tables, custom and index blocks, quick orders and the server reply. Enter
 * or double-click turns the selected row into a Security and passes it to SpecialMarket, which
 * runs a SPECIAL-market shortcut or broadcasts a plain security, then records the row in history.
 * With nothing found and correction enabled, an HTTP search suggests keywords whose replies are
 * appended. CreateDefaultLayout must run first, since it creates the controls every handler uses.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using CodeListReplyData = Weldalio.Sdk.Quotes.CodeListReplyData;
using Newtonsoft.Json;
using Clipboard = System.Windows.Clipboard;
using Weldalio.UI.Controls;
using Weldalio.DataModel.Business;
using Weldalio.Util;
using PageNames = Weldalio.Context.Misc.PageNames;

#endregion

namespace Module.KeyboardElf {
  /// <summary>
  /// Popup content widget. It closes or pins its parent through HideParent and SetParentStaysOpen,
  /// which do nothing when the parent is not a Popup.
  /// </summary>
  public class KeyboardElfWidget : Widget {
    /// <summary>
    /// Recently chosen items, newest first. SpecialMarket removes an equal entry before inserting
    /// at index 0, and the popup command lists these rows when the box is empty.
    /// </summary>
    private readonly List<CodeListItem> HistoryData = new List<CodeListItem>();
    /// <summary>
    /// List rows created for index blocks in the current fill; cleared together with IndexItems at
    /// the start of every fill.
    /// </summary>
    private readonly List<NofocusButHighLightListBoxItem> IndexData = new List<NofocusButHighLightListBoxItem>();
    /// <summary>
    /// Index block items already added during the current fill; checked with Contains before a new
    /// index row is added.
    /// </summary>
    private readonly List<CodeListItem> IndexItems = new List<CodeListItem>();
    /// <summary>
    /// Items already appended from correction replies, so several suggestions returning an equal
    /// item add it once; cleared whenever the list is rebuilt or the popup is reopened.
    /// </summary>
    private readonly List<CodeListItem> CorrectData = new List<CodeListItem>();

    /// <summary>
    /// Set when a query of 10 or more characters produced no rows at all; the text handler then
    /// skips queries for longer text that still contains that query.
    /// </summary>
    private bool is_more_than_ten_char;
    /// <summary>
    /// Gate for the correction search: the fill step sets it false while one HTTP correction
    /// request is pending, and the callback sets it back to true on both its success and failure
    /// paths, so another empty result does not start a second request meanwhile.
    /// </summary>
    private bool IsKeyUp = true;

    private Label title_label;
    private TextBox inputbox;
    private ListBox option_listbox;
    /// <summary>
    /// Label shown only while the list holds history rows; the text handler clears the list when it
    /// sees this label visible, so history rows never mix with search results.
    /// </summary>
    private Label HistoryLab = new Label {
                                         Content    = "浏览历史：",
                                         Padding    = new Thickness(6, 1, 2, 1),
                                         Visibility = Visibility.Collapsed
                                       };

    /// <summary>
    /// Arguments of the latest code-list query. Its content is read by the ten-character skip test
    /// in the text handler and overwritten on cache hits, so that test compares against the last
    /// key shown.
    /// </summary>
    private CodeListRequestArgs code_args;
    /// <summary>
    /// Usage tips placed in the same grid cell as the search column; shown when the popup opens
    /// with no history and hidden on the next text change.
    /// </summary>
    private StackPanel TipPanel = new StackPanel {
                                                 Orientation       = Orientation.Vertical,
                                                 Visibility        = Visibility.Collapsed,
                                                 VerticalAlignment = VerticalAlignment.Center
                                               };

    /// <summary>
    /// Shows the not-found message, or after a correction the recommendation header; docked between
    /// the input box and the list.
    /// </summary>
    private TextBlock CorrectionBlock = new TextBlock {
                                                      Padding    = new Thickness(6, 1, 2, 1),
                                                      Visibility = Visibility.Collapsed
                                                    };

    /// <summary>
    /// Sets only the border and a fixed height; the child controls are created later in
    /// CreateDefaultLayout.
    /// </summary>
    public KeyboardElfWidget(ViewableModule parent_module)
      : base(parent_module) {
      this.BorderThickness = new Thickness(1);

      this.SetBorderBrushKey("Brush.WindowBorder");

      this.Height = 360;
    }

    /// <summary>
    /// Builds all controls and wires every handler. init_function_short_key runs first so
    /// short_key_to_name is filled before any text can be typed and searched.
    /// </summary>
    public override WidgetLayout CreateDefaultLayout() {
      init_function_short_key();
      KeyDown        += HandleKeyDown;
      // Moves focus to the input box when a letter, digit, numpad digit, Backspace, Enter or
      // Delete is pressed while focus is elsewhere in the widget, so typing continues in the box.
      // With an IME active the key arrives as ImeProcessed and the real key is read from
      // ImeProcessedKey.
      PreviewKeyDown += (sender, e) => {
                          if (e.Key == Key.ImeProcessed) {
                            if (e.ImeProcessedKey >= Key.A && e.ImeProcessedKey <= Key.Z ||
                                (e.ImeProcessedKey >= Key.D0 && e.ImeProcessedKey <= Key.D9 ||
                                 Weldalio.UI.Controls.KeyExtension.IsNumPad(e.ImeProcessedKey) || e.ImeProcessedKey == Key.Back ||
                                 e.ImeProcessedKey == Key.Return || e.ImeProcessedKey == Key.Delete)) {
                              inputbox.Focus();
                            }
                          }
                          else {
                            if (e.Key >= Key.A && e.Key <= Key.Z ||
                                (e.Key >= Key.D0 && e.Key <= Key.D9 || e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9 ||
                                 e.Key == Key.Back || e.Key == Key.Return || e.Key == Key.Delete)) {
                              inputbox.Focus();
                            }
                          }
                        };
      inputbox                  =  make_input_box();
      option_listbox            =  make_option_listbox();
      // Double-click picks a row the same way Enter does, but reports mouse input to Bratenor and
      // collapses the history label itself.
      option_listbox.MouseDoubleClick += delegate(object sender, MouseButtonEventArgs e) {
                                           //如果选中区域在滚动条则不激活双击事件
                                           var point = Mouse.GetPosition(option_listbox);
                                           // The strip is measured from ActualWidth: for a
                                           // 256-wide list, clicks at X of 241 or more are
                                           // ignored.
                                           if (point.X >= option_listbox.ActualWidth - 15) return;
                                           object selected_item = option_listbox.SelectedItem;
                                           if (selected_item != null) {
                                             var reply = (selected_item as NofocusButHighLightListBoxItem).Content as
                                                           KeyboardElfItem;
                                             // Market and code are cast from the stored
                                             // CodeListItem; for shortcut rows the market is
                                             // "SPECIAL" and the code is the shortcut key that
                                             // SpecialMarket dispatches on.
                                             var args = new KeyboardElfResultCastArgs {
                                                                                        new_security =
                                                                                          new Security((Market)reply.
                                                                                                         code_item.
                                                                                                         market,
                                                                                                       new Code(reply.
                                                                                                         code_item.
                                                                                                         code))
                                                                                      };
                                             Bratenor.Current.SendAction(reply.code_item.market.ToString(),
                                                                     reply.code_item.code.ToString(), "搜索结果.content",
                                                                     Bratenor.input_mode_type.二次输入, "");
                                             // The goto_page op is registered before SpecialMarket
                                             // and cleared right after it, so everything
                                             // SpecialMarket triggers runs while the op is set.
                                             BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.鼠标,
                                                                           BratenorUserInput.all_rank);
                                             SpecialMarket(args, reply.code_item);
                                             BratenorData.clear_cur_to_module_op("goto_page");
                                           }
                                           // Clearing the text raises TextChanged with an empty
                                           // key, which empties the list and hides the popup;
                                           // HideParent below closes it in any case.
                                           inputbox.Clear();
                                           HistoryLab.Visibility = Visibility.Collapsed;
                                           HideParent();
                                         };
      var close               = make_close_button();
      var setlab              = MakeSetLab();
      title_label             = make_title_label();
      // Runs each time the popup command executes: focuses the box and discards the last session's
      // rows and correction items. With an empty box and history present, history rows are listed
      // and the first is selected; with no history the tips panel is shown instead.
      ConsoleCommands.keyboard_elf_popup.command_binding.Executed += delegate(object sender, ExecutedRoutedEventArgs e) {
                                                      inputbox.Focus();
                                                      CorrectionBlock.Visibility = Visibility.Collapsed;
                                                      option_listbox.Items.Clear();
                                                      CorrectData.Clear();
                                                      if (inputbox.Text == "" && HistoryData.Count > 0) {
                                                        HistoryLab.Visibility = Visibility.Visible;
                                                        foreach (var item in HistoryData) {
                                                          var reply = new KeyboardElfItem { code_item = item };
                                                          var view_item = new NofocusButHighLightListBoxItem {
                                                                                                               Content =
                                                                                                                 reply
                                                                                                             };
                                                          option_listbox.Items.Add(view_item);
                                                        }
                                                        option_listbox.SelectedIndex = 0;
                                                      }
                                                      if (HistoryData.Count == 0) {
                                                        TipPanel.Visibility = Visibility.Visible;
                                                      }
                                                    };
      // Emptying the box when it is hidden means the next opening starts with an empty query,
      // which the popup command needs in order to list history.
      inputbox.IsVisibleChanged += delegate {
                                     if (!(bool)inputbox.IsVisible) {
                                       inputbox.Clear();
                                     }
                                   };
      // Cached replies are dropped on a market change, so queries after it go to the provider
      // again.
      Weldalio.Sdk.DataService.MarketChanged += delegate { dic_cache.Clear(); };
      // The 256 MaxWidth matches the list width from make_option_listbox. Top-docked children
      // stack in the order added, and the list, added last, fills the remaining space because
      // LastChildFill is true.
      var center = new DockPanel {
                                   MaxWidth      = 256,
                                   LastChildFill = true
                                 };
      var topPanel = new DockPanel {LastChildFill = true};
      topPanel.SetBackgroundKey("Brush.Bar");
      CorrectionBlock.SetForegroundKey("Brush.Text");
      topPanel.Children.Add(close);
      topPanel.Children.Add(setlab);
      topPanel.Children.Add(title_label);
      DockPanel.SetDock(topPanel, Dock.Top);
      DockPanel.SetDock(HistoryLab, Dock.Top);
      DockPanel.SetDock(CorrectionBlock, Dock.Top);
      center.Children.Add(topPanel);
      center.Children.Add(inputbox);
      center.Children.Add(HistoryLab);
      center.Children.Add(CorrectionBlock);
      center.Children.Add(option_listbox);

      #region 输入框无结果时的使用技巧显示

      // Image failures are swallowed, so a missing or unreadable file only leaves the tips without
      // a picture.
      try {
        var ImgBigA = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "res/selected_home.png"));
        var img     = new Image {Source    = ImgBigA, Height = 160, Width = 100};
        TipPanel.Children.Add(img);
      }
      catch (Exception) {
      }

      var lab1 = new Label {Content = "1.支持输入代码/名称/拼音/等关键字；", Padding = new Thickness(8, 2, 2, 2)};
      var lab2 = new Label {Content = "2.支持沪深A股、港美股等多品种；", Padding = new Thickness(8, 2, 2, 2)};
      var lab3 = new Label {Content = "3.支持部分功能的快速调用；", Padding   = new Thickness(8, 2, 2, 2)};
      TipPanel.Children.Add(lab1);
      TipPanel.Children.Add(lab2);
      TipPanel.Children.Add(lab3);

      #endregion

      // Both panels share one grid cell; TipPanel is added second and so draws over the search
      // column while it is visible.
      var grid = new Grid();
      grid.Children.Add(center);
      grid.Children.Add(TipPanel);
      return new WidgetLayout {Content = grid};
    }

    /// <summary>
    /// Closes the popup only when the widget is the direct child of a Popup; otherwise nothing
    /// happens.
    /// </summary>
    private void HideParent() {
      if (Parent is Popup) (Parent as Popup).IsOpen = false;
    }

    /// <summary>
    /// Same rule as HideParent; used to keep the popup open while the modal settings dialog has
    /// focus.
    /// </summary>
    private void SetParentStaysOpen(bool flag) {
      if (Parent is Popup) (Parent as Popup).StaysOpen = flag;
    }

    /// <summary>
    /// 列出所有关键字时注册的事件
    /// </summary>
    private void HandleKeyDown(object sender, KeyEventArgs e) {
      // Escape only clears the text; the resulting TextChanged with an empty key empties the list
      // and hides the popup.
      if (e.Key == Key.Escape) {
        inputbox.Clear();
      }

      // Enter acts on the highlighted row and is ignored when nothing is selected. The Bratenor
      // call reports direct input together with the target security string, whereas the
      // double-click path passes market and code separately.
      if (e.Key == Key.Return) {
        object selected_item = option_listbox.SelectedItem;
        if (selected_item == null) return;
        var result_cast_args = new KeyboardElfResultCastArgs();
        var reply            = (selected_item as NofocusButHighLightListBoxItem).Content as KeyboardElfItem;
        result_cast_args.new_security = new Security((Market)reply.code_item.market, new Code(reply.code_item.code));

        Bratenor.Current.SendAction("", "", "搜索结果.content", Bratenor.input_mode_type.直接输入, e.Key.ToString(),
                                "to_stock", result_cast_args.new_security.ToString());
        BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.键盘, BratenorUserInput.keyboardelf);

        SpecialMarket(result_cast_args, reply.code_item);

        BratenorData.clear_cur_to_module_op("goto_page");

        inputbox.Clear();

        HideParent();
      }
    }
    /// <summary>
    /// Key of the custom-block dictionary built by InitDiyBlocks: Blockid is the searchable id and
    /// Nativeid the numeric id as text. No Equals or GetHashCode is declared, so instances compare
    /// by reference and each new instance is a separate key.
    /// </summary>
    public class NativeId {
      public string Blockid { get; set; }
      public string Nativeid  { get; set; }
    }

    /// <summary>
    /// Dispatches a chosen entry. SPECIAL-market codes run shortcuts such as board pages, custom
    /// blocks, index blocks, quick orders, numbered pages and periods; any other market is
    /// broadcast as a plain security. Every call ends by moving item to the front of HistoryData,
    /// whichever branch ran.
    /// </summary>
    private void SpecialMarket(KeyboardElfResultCastArgs args, CodeListItem item) {
      //板块
      var blockIssueData = InitDiyBlocks();
      if (args.new_security.Market.ToString() == "SPECIAL") {
        var str_code = args.new_security.Code.ToString();
        // "1" and "3" are tested before the custom-block lookup. This if/else-if chain ends after
        // the block lookup, and the index-block chain below is evaluated on its own, so one code
        // can match in both.
        if (str_code == "1" || str_code == "3") {
          ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.ChineseMarketPage, args);
          ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
        }
        else if (blockIssueData.Any(q => q.Key.Blockid.Contains(str_code))) {
          var keyValuePair = blockIssueData.First(q => q.Key.Blockid.Contains(str_code));
          args.block = new Block(Convert.ToInt32(keyValuePair.Key.Nativeid), keyValuePair.Value);
          ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.FavouritesPage, args);
          ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
        }
        // Rebuilds the padded index code exactly as the fill step does and compares it with the
        // item's display code. Example: id 26 formats as "1A", is left-padded to "001A" and
        // becomes "BK001A"; an id whose hex form already has four or more digits gets no padding.
        if (KeyElfCache.index_key_list.Any(it => {
          var value = it.Value.id.ToString("X2");
          var temp = value.Length;
          for (var i = 0; i < 4 - temp; i++) value = value.Insert(0, "0");
          value = "BK" + value;
          return value == item.code_display;
        })) {
          // Looks the block up by name in the index, idea, region and industry lists in that
          // order, keeping the first result whose name is not empty.
          args.block = Blocks.index_stocks_list.FirstOrDefault(it => it.name.Equals(item.name));
          args.block = string.IsNullOrEmpty(args.block.name)
                         ? Blocks.Idea_stocks_list.FirstOrDefault(it => it.name.Equals(item.name))
                         : args.block;
          args.block = string.IsNullOrEmpty(args.block.name)
                         ? Blocks.region_stocks_list.FirstOrDefault(it => it.name.Equals(item.name))
                         : args.block;
          args.block = string.IsNullOrEmpty(args.block.name)
                         ? Blocks.Industry_stocks_list.FirstOrDefault(it => it.name.Equals(item.name))
                         : args.block;
          ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.ChineseMarketPage, args);
          ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
        }
        else if (str_code == ".++" || str_code == "++") {
          trade_commands.instance.DoPKXiadan("XD_MAIRU", Helpers._Security, (int)QuoteField.upperlim.FieldID);
        }
        else if (str_code == ".--" || str_code == "--") {
          trade_commands.instance.DoPKXiadan("XD_MAICHU", Helpers._Security, (int)QuoteField.lowerlim.FieldID);
        }
        else if (str_code == ".+01") {
          trade_commands.instance.DoPKXiadan("XD_MAIRU", Helpers._Security, (int)QuoteField.bid_price_1.FieldID);
        }
        else if (str_code == ".+02") {
          trade_commands.instance.DoPKXiadan("XD_MAIRU", Helpers._Security, (int)QuoteField.bid_price_2.FieldID);
        }
        else if (str_code == ".+03") {
          trade_commands.instance.DoPKXiadan("XD_MAIRU", Helpers._Security, (int)QuoteField.bid_price_3.FieldID);
        }
        else if (str_code == ".+04") {
          trade_commands.instance.DoPKXiadan("XD_MAIRU", Helpers._Security, (int)QuoteField.bid_price_4.FieldID);
        }
        else if (str_code == ".+05") {
          trade_commands.instance.DoPKXiadan("XD_MAIRU", Helpers._Security, (int)QuoteField.bid_price_5.FieldID);
        }
        else if (str_code == ".+1") {
          trade_commands.instance.DoPKXiadan("XD_MAIRU", Helpers._Security, (int)QuoteField.ask_price_1.FieldID);
        }
        else if (str_code == ".+2") {
          trade_commands.instance.DoPKXiadan("XD_MAIRU", Helpers._Security, (int)QuoteField.ask_price_2.FieldID);
        }
        else if (str_code == ".+3") {
          trade_commands.instance.DoPKXiadan("XD_MAIRU", Helpers._Security, (int)QuoteField.ask_price_3.FieldID);
        }
        else if (str_code == ".+4") {
          trade_commands.instance.DoPKXiadan("XD_MAIRU", Helpers._Security, (int)QuoteField.ask_price_4.FieldID);
        }
        else if (str_code == ".+5") {
          trade_commands.instance.DoPKXiadan("XD_MAIRU", Helpers._Security, (int)QuoteField.ask_price_5.FieldID);
        }
        else if (str_code == ".-1") {
          trade_commands.instance.DoPKXiadan("XD_MAICHU", Helpers._Security, (int)QuoteField.bid_price_1.FieldID);
        }
        else if (str_code == ".-2") {
          trade_commands.instance.DoPKXiadan("XD_MAICHU", Helpers._Security, (int)QuoteField.bid_price_2.FieldID);
        }
        else if (str_code == ".-3") {
          trade_commands.instance.DoPKXiadan("XD_MAICHU", Helpers._Security, (int)QuoteField.bid_price_3.FieldID);
        }
        else if (str_code == ".-4") {
          trade_commands.instance.DoPKXiadan("XD_MAICHU", Helpers._Security, (int)QuoteField.bid_price_4.FieldID);
        }
        else if (str_code == ".-5") {
          trade_commands.instance.DoPKXiadan("XD_MAICHU", Helpers._Security, (int)QuoteField.bid_price_5.FieldID);
        }
        else if (str_code == ".-01") {
          trade_commands.instance.DoPKXiadan("XD_MAICHU", Helpers._Security, (int)QuoteField.ask_price_1.FieldID);
        }
        else if (str_code == ".-02") {
          trade_commands.instance.DoPKXiadan("XD_MAICHU", Helpers._Security, (int)QuoteField.ask_price_2.FieldID);
        }
        else if (str_code == ".-03") {
          trade_commands.instance.DoPKXiadan("XD_MAICHU", Helpers._Security, (int)QuoteField.ask_price_3.FieldID);
        }
        else if (str_code == ".-04") {
          trade_commands.instance.DoPKXiadan("XD_MAICHU", Helpers._Security, (int)QuoteField.ask_price_4.FieldID);
        }
        else if (str_code == ".-05") {
          trade_commands.instance.DoPKXiadan("XD_MAICHU", Helpers._Security, (int)QuoteField.ask_price_5.FieldID);
        }
        else if (str_code == "01") {
          // Numbered shortcuts from function_short_key_list. Some open a page with no args; others
          // pass args on and then broadcast them through keyboard_elf_result_cast.
          ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.TradeDetailPage, null);
        }
        else if (str_code == "02") {
          ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.PriceVolumeDistribution, null);
        }
        else if (str_code == "03") {
          // Fixed index securities are broadcast with from_type set to the quick-operation value,
          // replacing the chosen item.
          var args1 = new KeyboardElfResultCastArgs {
                                                      new_security =
                                                        new Security((Market)"USHI", new Code("1A0001")),
                                                      from_type = where_from_type.快捷操作
                                                    };
          ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
          ConsoleCommands.keyboard_elf_result_cast.command.Execute(args1, Application.Current.MainWindow);
        }
        else if (str_code == "04") {
          var args1 = new KeyboardElfResultCastArgs {
                                                      new_security = new Security((Market)"USZI", new Code("399001")),
                                                      from_type    = where_from_type.快捷操作
                                                    };
          ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
          ConsoleCommands.keyboard_elf_result_cast.command.Execute(args1, Application.Current.MainWindow);
        }
        else if (str_code == "05") {
          // When the quotation page is already shown the shortcut args go to it. Otherwise the
          // current security is fetched through get_security_args_command, replaced by a fixed
          // default when it reports IsBad, and broadcast after the page is opened.
          if (ModuleHost.Current.Product.MainWidget.IsPageShow(PageNames.QuotationPage)) {
            ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage, args);
            ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
          }
          else {
            var args1 = new KeyboardElfResultCastArgs();
            ConsoleCommands.get_security_args_command.command.Execute(args1, Application.Current.MainWindow);
            if (args1.new_security.IsBad) {
              args1.new_security = new Security((Market)"USZA", new Code("300033"));
            }
            ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
            ConsoleCommands.keyboard_elf_result_cast.command.Execute(args1, Application.Current.MainWindow);
          }
        }
        else if (str_code == "06") {
          ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.FavouritesPage, args);
          ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
        }
        else if (str_code == "08") {
          ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage, args);
          ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
        }
        else if (str_code == "10") {
          ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage, args);
          ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
        }
        else if (str_code == "60" || str_code == "61" || str_code == "63") {
          // These codes differ only in the code carried in args; the same page and broadcast are
          // used for each.
          ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.ChineseMarketPage, args);
          ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
        }
        else if (str_code == "80") {
          // Summary rank codes are passed as the command parameter rather than through args.
          ConsoleCommands.goto_summary_rank_page.command.Execute("80", Application.Current.MainWindow);
        }
        else if (str_code == "81") {
          ConsoleCommands.goto_summary_rank_page.command.Execute("81", Application.Current.MainWindow);
        }
        else if (str_code == "83") {
          ConsoleCommands.goto_summary_rank_page.command.Execute("83", Application.Current.MainWindow);
        }
        else if (str_code == "94") {
          ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.ChineseMarketPage, args);
          ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
        }
        else if (str_code == "70" || str_code == "CYFX" || str_code == "YLFX" || str_code == "ZCFX") {
          ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage, args);
          ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
        }
        else if (str_code == "71" || str_code == "HJFX" || str_code == "HJFG" || str_code == "HJFGX") {
          ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage, args);
          ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
        }
        else {
          // Remaining codes are tried as period keys from GetAllPeiods(true). The first match
          // opens the quotation page and the loop stops; when that page was not showing, the page
          // gets args while args1, holding the current or default security, is broadcast. A code
          // that matches no period does nothing here.
          foreach (var period in Helpers.GetAllPeiods(true))
            if (period.Key == str_code) {
              if (!ModuleHost.Current.Product.MainWidget.IsPageShow(PageNames.QuotationPage)) {
                var args1 = new KeyboardElfResultCastArgs();
                ConsoleCommands.get_security_args_command.command.Execute(args1, Application.Current.MainWindow);
                if (args1.new_security.IsBad) {
                  args1.new_security = new Security((Market)"USZA", new Code("300033"));
                }
                ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage, args);
                args1.from_type = where_from_type.默认;
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(args1, Application.Current.MainWindow);
              }
              else {
                ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage, args);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
              }
              break;
            }
        }
      }
      else //普通股票
      {
        // Ordinary security: from_type starts as the search value. When the main widget reports
        // the keyboard as handled, no page change is made, from_type becomes the keyboard-elf
        // value, and only the broadcast below is sent.
        args.from_type = where_from_type.搜索;
        if (!ModuleHost.Current.Product.MainWidget.IsKeyBordHandled()) {
          ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
        }
        else {
          args.from_type = where_from_type.键盘精灵;
        }
        ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
      }
      // Removing before inserting keeps one copy per item under CodeListItem equality and puts the
      // latest choice first.
      if (HistoryData.Contains(item)) {
        HistoryData.Remove(item);
      }
      HistoryData.Insert(0, item);
    }

    /// <summary>
    /// Records the args in code_args, sends the request and fills the list on the UI thread when it
    /// completes, then hands the finished requestor to GC_Timer_Instance. A late reply for an older
    /// key is discarded by the text check at the start of the fill method.
    /// </summary>
    private void query_and_fill_options(string query_key) {
      code_args = new CodeListRequestArgs(query_key, "");
      var request = Weldalio.Sdk.DataService.Current.Provider.SendRequest(code_args);

      request.DoneUI((_requestor, data) => {
                       fill_options_from_code_list_items(data as CodeListReplyData, query_key);
                       GC_Timer_Instance.GetInstance().AddNewRequest(_requestor);
                     });
    }

    /// <summary>
    /// Issues one code-list request for a corrected keyword. tip is the box text when the
    /// correction started, so the reply is applied only while the box still holds that text. The
    /// requestor is cancelled once the reply is handled.
    /// </summary>
    private void CorrectQueryAndFillOptions(string query_key, string tip) {
      var request = Weldalio.Sdk.DataService.Current.Provider.SendRequest(new CodeListRequestArgs(query_key, ""));

      request.DoneUI((_requestor, data) => {
                       CorrectFillCodeListItem(data as CodeListReplyData, tip, query_key);
                       _requestor.Cancel();
                     });
    }

    /// <summary>
    /// Returns the list from BlockStockManager unchanged; InitDiyBlocks indexes into it by
    /// position.
    /// </summary>
    public List<BlockStockSubItem> GetDiyBlock() {
      var blockManager = BlockStockManager.current.GetBlockList();
      return blockManager;
    }

    /// <summary>
    /// Maps each custom block to its name under a search id: the first eight entries get "51" to
    /// "58" and later ones "BK" followed by their id, e.g. position 2 gives "53" and position 9
    /// with id 120 gives "BK120". The result is rebuilt in Blockid order, so digit-led ids are
    /// enumerated before BK ones.
    /// </summary>
    public Dictionary<NativeId, string> InitDiyBlocks() {
      var nativeId   = new Dictionary<NativeId, string>();
      var blockLists = GetDiyBlock();
      //分类股票，指数成份，行业板块，概念板块，地区板块
      for (var i = 0; i < blockLists.Count; i++) {
        var blockid = i <= 7 ? "5" + (i + 1) : "BK" + blockLists[i].id;
        var nativeID = new NativeId {
                                      Blockid  = blockid,
                                      Nativeid = blockLists[i].id.ToString()
                                    };
        var name = blockLists[i].name;
        nativeId[nativeID] = name;
      }
      nativeId = nativeId.OrderBy(q => q.Key.Blockid).ToDictionary(o => o.Key, p => p.Value);
      return nativeId;
    }

    /// <summary>
    /// Copies the two-column table into short_key_to_name. Length / 2 is the row count because each
    /// row has two cells: 25 rows give 50 elements and 25 iterations. The indexer overwrites, so
    /// repeated calls or duplicate keys keep the last value.
    /// </summary>
    private void init_function_short_key() {
      for (var i = 0; i < function_short_key_list.Length / 2; ++i)
        short_key_to_name[function_short_key_list[i, 0]] = function_short_key_list[i, 1];
    }

    /// <summary>
    /// Shortcut code to display name. The fill step searches it by substring, so the query "0"
    /// lists every code containing a zero.
    /// </summary>
    private readonly Dictionary<string, string> short_key_to_name = new Dictionary<string, string>();

    private readonly List<KeyValuePair<string, Block>> industryAndIdeaAndRegion_key_list =
      new List<KeyValuePair<string, Block>>();

    /// <summary>
    /// Shortcut codes paired with display names. Each code here is handled by a branch of
    /// SpecialMarket; a code with no branch falls through to the period lookup.
    /// </summary>
    private string[,] function_short_key_list = {
                                                  {"1", "上海A股"},
                                                  {"3", "深圳A股"},
                                                  {"01", "大成交明细"},
                                                  {"02", "价量分布"},
                                                  {"03", "上证指数"},
                                                  {"04", "深证成指"},
                                                  {"05", "分时/K线切换"},
                                                  {"06", "自选股"},
                                                  {"08", "切换周期"},
                                                  {"10", "个股资料"},
                                                  {"60", "涨幅排名"},
                                                  {"61", "上海A股涨幅排名"},
                                                  {"63", "深圳A股涨幅排名"},
                                                  {"80", "综合排名"},
                                                  {"81", "上海A股综合排名"},
                                                  {"83", "深圳A股综合排名"},
                                                  {"94", "沪深板块"},
                                                  {"CYFX", "支撑压力线"},
                                                  {"YLFX", "支撑压力线"},
                                                  {"ZCFX", "支撑压力线"},
                                                  {"70", "支撑压力线"},
                                                  {"HJFX", "黄金分割线"},
                                                  {"HJFG", "黄金分割线"},
                                                  {"HJFGX", "黄金分割线"},
                                                  {"71", "黄金分割线"}
                                                };

    /// <summary>
    /// Quick-order codes offered only on the quotation page. Each key has a matching branch in
    /// SpecialMarket, and the value is the row's display name.
    /// </summary>
    private Dictionary<string, string> Queck_XD_Dic = new Dictionary<string, string> {
                                                                                       {".++", "涨停价买入（慎）"},
                                                                                       {".+1", "卖一价买入"},
                                                                                       {".+2", "卖二价买入"},
                                                                                       {".+3", "卖三价买入"},
                                                                                       {".+4", "卖四价买入"},
                                                                                       {".+5", "卖五价买入"},
                                                                                       {".+01", "买一价买入"},
                                                                                       {".+02", "买二价买入"},
                                                                                       {".+03", "买三价买入"},
                                                                                       {".+04", "买四价买入"},
                                                                                       {".+05", "买五价买入"},
                                                                                       {".--", "跌停价卖出"},
                                                                                       {".-1", "买一价卖出"},
                                                                                       {".-2", "买二价卖出"},
                                                                                       {".-3", "买三价卖出"},
                                                                                       {".-4", "买四价卖出"},
                                                                                       {".-5", "买五价卖出"},
                                                                                       {".-01", "卖一价卖出"},
                                                                                       {".-02", "卖二价卖出"},
                                                                                       {".-03", "卖三价卖出"},
                                                                                       {".-04", "卖四价卖出"},
                                                                                       {".-05", "卖五价卖出"}
                                                                                     };

    /// <summary>
    /// Rebuilds the list for query_key in a fixed order: period number keys, function shortcuts,
    /// custom blocks, index blocks, quick orders on the quotation page only, period keys, then
    /// server results. It leaves without touching the list if the box text changed since the query
    /// was sent. It then either shows the not-found message or starts a correction search, and sets
    /// is_more_than_ten_char.
    /// </summary>
    private void fill_options_from_code_list_items(CodeListReplyData reply, string query_key) {
      // Reset before the stale check, so a stale reply also clears the flag.
      is_more_than_ten_char = false;
      if (!inputbox.Text.Equals(query_key)) return;

      option_listbox.Items.Clear();
      CorrectData.Clear();
      IndexData.Clear();
      IndexItems.Clear();
      // 系统快捷操作功能列表
      List<Period> PeriodKey = Helpers.GetAllPeiods(true);
      // Matches are substrings: the query "5" lists every period whose NubmerKey contains a 5.
      foreach (var period in PeriodKey)
        if (period.NubmerKey.IndexOf(query_key) >= 0) {
          var code_list_item = new CodeListItem("SPECIAL", period.Key, period.name, period.NubmerKey);
          var elf_item = new KeyboardElfItem { code_item = code_list_item };
          var load  =   new NofocusButHighLightListBoxItem();
          load.Content = elf_item;
          option_listbox.Items.Add(load);
        }

      //快捷操作
      foreach (var it in short_key_to_name)
        if (it.Key.IndexOf(query_key) >= 0) {
          var code_list_item = new CodeListItem("SPECIAL", it.Key, it.Value, it.Key);
          var elf_item = new KeyboardElfItem { code_item = code_list_item };
          var load  =   new NofocusButHighLightListBoxItem();
          load.Content = elf_item;
          option_listbox.Items.Add(load);
        }

      //自定义板块
      var blockX    = InitDiyBlocks();
      foreach (var it in blockX) {
        // Block ids and names are upper-cased to match the upper-cased query; pinyin matching is
        // left to SearchBlockNameByPinyin.
        if (it.Key.Blockid.ToUpper().IndexOf(query_key) >= 0 || it.Value.ToUpper().IndexOf(query_key) >= 0 || Helpers.SearchBlockNameByPinyin(query_key, it.Value)) {
          var code_list_item = new CodeListItem("SPECIAL", it.Key.Blockid, it.Value, it.Key.Blockid);
          var elf_item = new KeyboardElfItem { code_item = code_list_item };
          var load = new NofocusButHighLightListBoxItem();
          load.Content = elf_item;
          option_listbox.Items.Add(load);
        }
      }
      //板块指数
      foreach (var it in KeyElfCache.index_key_list) {
        // Same padding as in SpecialMarket. The query is tested against the padded BK code, the
        // upper-cased name and the list key.
        var value = it.Value.id.ToString("X2");
        var temp  = value.Length;
        for (var i = 0; i < 4 - temp; i++) value = value.Insert(0, "0");
        value = "BK" + value;
        if (value.IndexOf(query_key) >= 0 || it.Value.name.ToUpper().IndexOf(query_key) >= 0 ||
            it.Key.IndexOf(query_key) >= 0) {
          var market_bk ="SPECIAL";
          // 设置__设置__键盘精灵，在终端上双击会闪退，这里需要这么写，不知道为何
          var code_list_item = new CodeListItem(market_bk, it.Value.id.ToString("X2"), it.Value.name, value, "板块");
          var elf_item = new KeyboardElfItem { code_item = code_list_item };
          var load  =   new NofocusButHighLightListBoxItem{Content = elf_item};
          // A row is added only when the item is not yet in IndexItems for this fill.
          if (!IndexItems.Contains(code_list_item)) {
            IndexData.Add(load);
            IndexItems.Add(code_list_item);
            option_listbox.Items.Add(load);
          }
        }
      }

      //当前界面
      var content = (ModuleHost.Current.Product.MainWidget.LayoutTab as TabControl).SelectedContent;
      // With no selected tab content the method returns here, leaving out quick orders, period
      // keys, server results, caching and the not-found handling.
      if (content == null) {
        return;
      }
      // Quick orders are offered only when the quotation page is active and the current security
      // is not a Shanghai or Shenzhen B share.
      if ((content as WidgetLayout).Name == PageNames.QuotationPage && Helpers._Security.Market != Markets.ShanghaiStockB && Helpers._Security.Market != Markets.ShenzhenStockB) {
        foreach (var it in Queck_XD_Dic)
          if (it.Key.IndexOf(query_key) >= 0) {
            var code_list_item = new CodeListItem("SPECIAL", it.Key, it.Value, it.Key);
            var elf_item = new KeyboardElfItem { code_item = code_list_item };
            var load  =   new NofocusButHighLightListBoxItem();
            load.Content = elf_item;
            option_listbox.Items.Add(load);
          }
      }
      foreach (var period in PeriodKey)
        if (period.Key.IndexOf(query_key) >= 0) {
          var code_list_item = new CodeListItem("SPECIAL", period.Key, period.name, period.Key);
          var elf_item = new KeyboardElfItem { code_item = code_list_item };
          var load  =   new NofocusButHighLightListBoxItem();
          load.Content = elf_item;
          option_listbox.Items.Add(load);
        }

      // Only non-empty replies are cached, and an existing entry is kept, so a later identical key
      // is served from the cache without a request.
      if (reply.data != null && reply.data.Count > 0 && !dic_cache.ContainsKey(query_key)) {
        dic_cache.Add(query_key, reply);
      }

      //产生新的证券
      foreach (var data in reply.data) {
        var reply_real = new KeyboardElfItem { code_item = data };

        var load_real =   new NofocusButHighLightListBoxItem();
        load_real.Content = reply_real;
        option_listbox.Items.Add(load_real);
      }
      // The first row is selected so Enter picks it without any arrow keys.
      option_listbox.SelectedIndex = 0;
      // Correction runs only when the list is empty, no correction request is pending, and the
      // stored setting is exactly "true", the lower-case form the settings dialog writes.
      if (option_listbox.Items.Count == 0 && IsKeyUp &&
          personal_center.instance.GetValue("basic_set/Keyboard/JiuCuo") == "true") {
        CorrectionBlock.Visibility = Visibility.Collapsed;
        IsKeyUp                    = false;
        // Sends the escaped box text to an HTTP search service; the reply is JSON whose data list
        // holds alternative keywords.
        var search_code = new http_RequestArgs(string.Format("http://search.example/transfer/index/index?app=18&q={0}&source=2", Uri.EscapeDataString(inputbox.Text)));
        var requestor   = Weldalio.Sdk.DataService.Current.Provider.SendRequest(search_code);
        // Each keyword starts its own code-list request through CorrectQueryAndFillOptions,
        // upper-cased to match the box, and those replies append rows later. The message and its
        // visibility set here reflect the list at this moment. Any exception, such as a reply that
        // fails to parse, ends in the same not-found message.
        requestor.DoneUI((requestor1, weldalioDataReply) => {
                           try {
                             var weldalioDataReply1 = weldalioDataReply as http_ReplyData;
                             GC_Timer_Instance.GetInstance().AddNewRequest(requestor1);
                             var result = JsonConvert.DeserializeObject<CodeJson>(weldalioDataReply1.data);
                             var resultcode = new SearchLikeSecurityRequestArgs(result.data);
                             foreach (var it in result.data) {
                               CorrectQueryAndFillOptions(it.ToUpper(), inputbox.Text);
                             }
                             if (result.data.Count == 0) {
                               CorrectionBlock.Text = string.Format("{0}未找到匹配项", "\"" + inputbox.Text + "\"");
                             }
                             if (option_listbox.Items.Count == 0) {
                               CorrectionBlock.Visibility = Visibility.Visible;
                             }
                             else {
                               CorrectionBlock.Visibility = Visibility.Collapsed;
                             }
                             IsKeyUp = true;
                           }
                           catch (Exception) {
                             CorrectionBlock.Text = string.Format("{0}未找到匹配项", "\"" + inputbox.Text + "\"");
                             CorrectionBlock.Visibility = option_listbox.Items.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
                             IsKeyUp = true;
                           }
                         });
      }
      else {
        // Without a correction search, the message is shown only when no rows were added, quoting
        // query_key.
        if (option_listbox.Items.Count > 0) {
          CorrectionBlock.Visibility = Visibility.Collapsed;
        }
        else {
          CorrectionBlock.Visibility = Visibility.Visible;
          CorrectionBlock.Text       = string.Format("{0}未找到匹配项", "\"" + query_key + "\"");
        }
      }
      // Example: "ABCDEFGHIJ" (10 characters) yields nothing, so the flag is set; typing
      // "ABCDEFGHIJK" then contains the last content and is longer than 10, so the text handler
      // sends no query.
      if (option_listbox.Items.Count == 0 && reply.data.Count == 0 && query_key.Length >= 10) {
        //如果输入系统快捷键结果为空 又有10位 则认为是不需要联想的
        is_more_than_ten_char = true;
      }
    }

    /// <summary>
    /// Query text to its non-empty reply; filled by both fill methods and cleared on market change.
    /// </summary>
    private readonly Dictionary<string, CodeListReplyData> dic_cache = new Dictionary<string, CodeListReplyData>();

    /// <summary>
    /// Caches the reply under the corrected keyword even if the box has changed, then appends only
    /// items not yet in CorrectData. The message becomes the recommendation header whenever
    /// anything is listed, so a later suggestion with no results keeps the header if an earlier one
    /// added rows.
    /// </summary>
    private void CorrectFillCodeListItem(CodeListReplyData reply, string tip, string query_key) {
      if (reply.data != null && reply.data.Count > 0 && !dic_cache.ContainsKey(query_key)) {
        dic_cache.Add(query_key, reply);
      }
      if (!inputbox.Text.Equals(tip)) return;
      foreach (var data in reply.data) {
        if (!CorrectData.Contains(data)) {
          var reply_real = new KeyboardElfItem { code_item = data };

          var load_real =   new NofocusButHighLightListBoxItem();
          load_real.Content = reply_real;
          option_listbox.Items.Add(load_real);
          CorrectData.Add(data);
        }
      }
      if (reply.data.Count > 0 || option_listbox.Items.Count > 0) {
        CorrectionBlock.Text = string.Format("{0}未找到匹配项\r\n为您推荐：", "\"" + inputbox.Text + "\"");
      } else {
        CorrectionBlock.Text = string.Format("{0}未找到匹配项", "\"" + inputbox.Text + "\"");
      }
      option_listbox.SelectedIndex = 0;
    }

    // Control Construct
    private Label make_close_button() {
      var closelab = new Label {
                                 Padding = new Thickness(4),
                                 Height  = 20,
                                 Content = new WeldalioIcon("DrawingGroup.Window.Close"),
                                 Background =
                                   Brushes.Transparent,
                                 Focusable = false
                               };
      // Closes the nearest Popup ancestor, so it works even when the widget is not the Popup's
      // direct child, unlike HideParent.
      closelab.PreviewMouseLeftButtonDown +=
        (sender, e) => Helpers.get_nearest_logical_parent_with_type<Popup>(sender as DependencyObject).IsOpen = false;
      DockPanel.SetDock(closelab, Dock.Right);
      return closelab;
    }

    private Label MakeSetLab() {
      var setlab = new Label {
                               Padding = new Thickness(3),
                               Height  = 20,
                               Content = new WeldalioIcon("DrawingGroup.Settings"),
                               Margin  = new Thickness(0, 0, 3, 0)
                             };
      DockPanel.SetDock(setlab, Dock.Right);
      // Opens the modal settings dialog on press.
      setlab.PreviewMouseLeftButtonDown += delegate { ShowSetDialog(); };
      return setlab;
    }

    private Label make_title_label() {
      var title = new Label {
                              VerticalContentAlignment = VerticalAlignment.Center,
                              Padding                  = new Thickness(5)
                            };
      title.SetContentKey("Common.KeyboardElf");
      DockPanel.SetDock(title, Dock.Left);
      return title;
    }

    private TextBox make_input_box() {
      // Upper-case character casing makes every typed query key upper-case, which the fill step's
      // matching relies on.
      var text_box = new TextBox {
                                   Padding            = new Thickness(4, 3, 0, 3),
                                   CharacterCasing    = CharacterCasing.Upper,
                                   BorderThickness    = new Thickness(1),
                                   FontWeight         = FontWeights.Bold
                                 };
      text_box.SetFontSizeKey("FontSize.Biggest");
      DockPanel.SetDock(text_box, Dock.Top);
      text_box.TextChanged += delegate(object sender, TextChangedEventArgs e) {
                                // Text is rewritten through ToDBC and the caret restored, because
                                // assigning Text moves the caret; if the rewrite changes the text,
                                // TextChanged fires again with the new value.
                                int index = (e.Source as TextBox).SelectionStart;
                                (e.Source as TextBox).Text    = (e.Source as TextBox).Text.ToDBC();
                                (e.Source as TextBox).SelectionStart = index;
                                string key = (e.Source as TextBox).Text;
                                // 清空文本框查询其他模块时再次我点击我的自选关键字出现错误
                                if (key == "") {
                                  option_listbox.Items.Clear();
                                  CorrectData.Clear();
                                  HideParent();
                                  return;
                                }
                                // Leaving history view: the history rows are removed before
                                // results for the typed key are added.
                                if (HistoryLab.Visibility == Visibility.Visible) {
                                  HistoryLab.Visibility = Visibility.Collapsed;
                                  option_listbox.Items.Clear();
                                }
                                TipPanel.Visibility = Visibility.Collapsed;
                                // 产生异步网络查询
                                if (is_more_than_ten_char && key.Contains(code_args.content) &&
                                    code_args.content.Length >= 10 && key.Length > 10) {
                                  return;
                                }
                                // Keys of 30 or more characters are not queried, and the list
                                // keeps its earlier rows.
                                if (key.Length >= 30) {
                                  return;
                                }
                                // A cache hit reuses the stored reply synchronously;
                                // code_args.content is updated so the ten-character test compares
                                // against this key. code_args is already set here, since the cache
                                // is only filled from replies to earlier queries.
                                if (dic_cache.ContainsKey(key)) {
                                  code_args.content = key;
                                  fill_options_from_code_list_items(dic_cache[key], key);
                                }
                                else
                                  query_and_fill_options(key);
                              };
      // Down in the box moves focus into the list and raises a Down key event on it, so the
      // selection moves as if the list had received the key.
      text_box.PreviewKeyDown += delegate(object sender, KeyEventArgs e) {
                                   if (text_box.IsFocused && e.Key == Key.Down && option_listbox.Items.Count > 0) {
                                     option_listbox.IsEnabled = true;
                                     option_listbox.Focus();
                                     var key_event_args = new KeyEventArgs(Keyboard.PrimaryDevice,
                                                                           Keyboard.PrimaryDevice.ActiveSource,
                                                                           0, Key.Down) { RoutedEvent = Keyboard.KeyDownEvent };
                                     option_listbox.RaiseEvent(key_event_args);
                                   }
                                 };
      return text_box;
    }

    private ListBox make_option_listbox() {
      var list = new ListBox {
                               Width     = 256
                             };
      // The 256 width set above matches the search column's MaxWidth.
      DockPanel.SetDock(list, Dock.Bottom);
      return list;
    }

    /// <summary>
    /// The parent Popup is pinned open while the modal dialog shows, so focus moving to the dialog
    /// does not close it, and unpinned once the dialog returns.
    /// </summary>
    private void ShowSetDialog() {
      var win = new WeldalioWindow(false, false) {
                                               Height        = 340,
                                               Width         = 420,
                                               Title         = "键盘精灵设置",
                                               Owner         = Application.Current.MainWindow,
                                               WindowStartupLocation = WindowStartupLocation.CenterScreen,
                                               ResizeMode    = ResizeMode.NoResize
                                             };

      win.Content = MakeSetCOntent();
      win.EnableEscapeQuit();
      win.Loaded      +=
        delegate {
          win.SetTitleContent("键盘精灵设置");
          win.MinimizeButton.Visibility = Visibility.Collapsed;
          win.MaximizeButton.Visibility = Visibility.Collapsed;
          // Double-clicks on the caption bar are marked handled in the preview stage, before the
          // caption bar acts on them.
          win.CaptionBar.PreviewMouseDoubleClick += delegate(object sender, MouseButtonEventArgs e) { e.Handled = true; };
        };
      SetParentStaysOpen(true);
      win.ShowDialog();
      SetParentStaysOpen(false);
    }

    /// <summary>
    /// Builds the dialog body: a checkbox for the correction setting and OK and cancel buttons
    /// docked right. OK writes the checkbox state as lower-case "true" or "false" and closes the
    /// dialog by setting DialogResult; cancel closes it without writing.
    /// </summary>
    private DockPanel MakeSetCOntent() {
      var PanleContent = new DockPanel {LastChildFill = false, Margin = new Thickness(15)};
      var notice       = new DockPanel {LastChildFill = false, Margin = new Thickness(20, 20, 0, 0)};
      var labMistake = new Label {
                                   Padding = new Thickness(0),
                                   Margin  = new Thickness(0, 0, 10, 0)
                                 };
      labMistake.SetContentKey("Common.MistakeRecmd");
      var checkMistake = MakeCheckBox("Common.Startup", "basic_set/Keyboard/JiuCuo");
      DockPanel.SetDock(labMistake, Dock.Left);
      DockPanel.SetDock(checkMistake, Dock.Left);
      notice.Children.Add(labMistake);
      notice.Children.Add(checkMistake);
      var   bottomPanel = new DockPanel {LastChildFill = false};
      OkButton okButton = new OkButton { Margin = new Thickness(0, 0, 10, 0) };
      DialogButton cancel = new DialogButton();
      cancel.SetContentKey("Common.DialogCancel");
      cancel.Click += OnRightButtonClick;
      DockPanel.SetDock(okButton, Dock.Right);
      DockPanel.SetDock(cancel, Dock.Right);
      bottomPanel.Children.Add(cancel);
      bottomPanel.Children.Add(okButton);
      DockPanel.SetDock(notice, Dock.Top);
      DockPanel.SetDock(bottomPanel, Dock.Bottom);
      PanleContent.Children.Add(notice);
      PanleContent.Children.Add(bottomPanel);
      okButton.Click += delegate(object sender, RoutedEventArgs e) {
                          //保存相关设置
                          personal_center.instance.SetValue("basic_set/Keyboard/JiuCuo",
                                                            checkMistake.IsChecked.ToString().ToLower(), true);
                          Window.GetWindow(sender as DependencyObject).DialogResult = false;
                        };
      return PanleContent;
    }

    /// <summary>
    /// The initial state reads the setting and is checked only when the value equals "true".
    /// </summary>
    private CheckBox MakeCheckBox(string text_key, string key) {
      var CheckBox = new CheckBox { Focusable = false };
      CheckBox.SetContentKey(text_key);
      CheckBox.IsChecked = personal_center.instance.GetValue(key) == "true";
      return CheckBox;
    }

    /// <summary>
    /// Closes the dialog by setting DialogResult; ShowSetDialog does not read the result.
    /// </summary>
    private void OnRightButtonClick(object sender, RoutedEventArgs e) {
      Window.GetWindow(sender as DependencyObject).DialogResult = true;
    }

    /// <summary>
    /// No data feed of its own; queries are sent from the input box's text handler.
    /// </summary>
    public override void StartDataFeed() {
    }

    public override void StopDataFeed() {
    }

    /// <summary>
    /// Left empty; market changes are handled through DataService.MarketChanged, which
    /// CreateDefaultLayout wires to clear the cache.
    /// </summary>
    public override void MarketChanged(string market) {
    }
  }
}
