/*
 * Displays one flash-news item as a control built entirely in code: a time label, a one-line
 * title, a height-capped digest and a wrap panel of tags for the securities the item names.
 * Assigning CurrentData rewrites the text, colours and tags through UpdateUI. The data constructor
 * lays out the controls, assigns the item and then wires hover and click on the title; a click
 * hands the item's Url to a caller-supplied action. Each security tag, when clicked, opens the
 * quotation page and runs a console command carrying its security.
 */
using Weldalio.Table.BaseModel;
using Weldalio.Table;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Core;
using System.Windows.Input;
using System.Windows.Documents;
using Weldalio.UI.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Resource.Cursors;
using FieldValueFormat = Weldalio.Sdk.ModuleModel.FieldValueFormat;
using FieldValueColor = Weldalio.Sdk.ModuleModel.FieldValueColor;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.Widgets
{
    public class FlashNewsItemBox : System.Windows.Controls.UserControl
    {
        private Border MainBorder;
        private Grid LayoutGrid;
        private TextBlock TimeLabel;
        private TextWrappingTextBlock TitleLabel;
        private TextWrappingTextBlock DigestLabel;
        private WrapPanel StockPanel;
        private FlashNewsDataItem _Data;
        /// <summary>
        /// Mirrors the tags in StockPanel and is read by CreateSecurityTagPanel to skip securities
        /// already shown.
        /// </summary>
        public List<SecurityTag> SercurityTagList; // 快讯内部相关股票的股票类

        /// <summary>
        /// Order matters here. The layout is built before CurrentData is assigned, so UpdateUI
        /// fills controls already placed. Handlers are wired last, with action receiving the item's
        /// Url on title clicks.
        /// </summary>
        public FlashNewsItemBox(FlashNewsDataItem data, Action<string> action)
        {
            // 创建控件
            MainBorder = new Border()
            {
                BorderThickness = new Thickness(8, 16, 8, 0),
            };

            LayoutGrid = new Grid();

            TimeLabel = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                Opacity = 0.9,
            };

            TitleLabel = new TextWrappingTextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(4, 0, 0, 0),
                TextWrapping = TextWrapping.NoWrap,
                Opacity = 0.9,
            };

            // The digest wraps, but MaxHeight 34 cuts off anything past that height.
            DigestLabel = new TextWrappingTextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(4, 4, 0, 0),
                TextWrapping = TextWrapping.Wrap,
                MaxHeight = 34,
                Opacity = 0.9,
            };

            StockPanel = new WrapPanel();

            SercurityTagList = new List<SecurityTag>();

            InitializeGridLayout();
            CurrentData = data;
            InitializeEventHandler(action);

        }
        /// <summary>
        /// Builds the same empty layout but assigns no data and wires no title handlers.
        /// </summary>
        public FlashNewsItemBox()
        {
            // 创建控件
            MainBorder = new Border()
            {
                BorderThickness = new Thickness(8, 16, 8, 0),
            };

            LayoutGrid = new Grid();

            TimeLabel = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                Opacity = 0.9,
            };

            TitleLabel = new TextWrappingTextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(4, 0, 0, 0),
                TextWrapping = TextWrapping.NoWrap,
                Opacity = 0.9,
            };

            DigestLabel = new TextWrappingTextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(4, 4, 0, 0),
                TextWrapping = TextWrapping.Wrap,
                MaxHeight = 34,
                Opacity = 0.9,
            };

            StockPanel = new WrapPanel();

            SercurityTagList = new List<SecurityTag>();

            InitializeGridLayout();
        }

        private void InitializeGridLayout()
        {
            // Three auto-height rows and two columns; the second column is then made star-sized so
            // it takes all the width the auto-sized first column leaves.
            Sdk.Helpers.LoopAction(3, () =>
            {
                LayoutGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            });

            Sdk.Helpers.LoopAction(2, () =>
            {
                LayoutGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            });

            LayoutGrid.ColumnDefinitions[1].Width = new GridLength(100, GridUnitType.Star);

            DockPanel.SetDock(TimeLabel, Dock.Top);
            DockPanel.SetDock(TitleLabel, Dock.Top);
            DockPanel.SetDock(DigestLabel, Dock.Top);

            TextBlockExtension.SetFontSizeKey(TimeLabel, FontKeys.Smaller);
            TextBlockExtension.SetFontSizeKey(TitleLabel, FontKeys.Smaller);
            TextBlockExtension.SetFontSizeKey(DigestLabel, FontKeys.Smaller);

            LayoutGrid.AddElement(TimeLabel, 0, 0);
            LayoutGrid.AddElement(TitleLabel, 1, 0);
            LayoutGrid.AddElement(DigestLabel, 1, 1);
            LayoutGrid.AddElement(StockPanel, 1, 2);

            MainBorder.Child = LayoutGrid;

            Content = MainBorder;
        }
        private void InitializeEventHandler(Action<string> action)
        {
            // Cursor and decorations are captured once, when handlers are wired, and restored on
            // MouseLeave. The hand cursor is set on the whole control, not only on the title.
            System.Windows.Input.Cursor OldCursor = Cursor;
            TextDecorationCollection OldDecorations = TitleLabel.TextDecorations;
            // 绑定MouseEnter事件
            TitleLabel.MouseEnter += (object sender, System.Windows.Input.MouseEventArgs e) =>
            {
                TitleLabel.TextDecorations = TextDecorations.Underline;
                Cursor = System.Windows.Input.Cursors.Hand;
                e.Handled = true;
            };

            // 绑定MouseLeave事件
            TitleLabel.MouseLeave += (object sender, System.Windows.Input.MouseEventArgs e) =>
            {
                TitleLabel.TextDecorations = OldDecorations;
                Cursor = OldCursor;
                e.Handled = true;
            };

            TitleLabel.MouseLeftButtonDown += (object sender, System.Windows.Input.MouseButtonEventArgs e) =>
            {
                // CurrentData is read at click time, so after new data is assigned the click
                // reports the new Url. With no action nothing happens, and a null Url is passed
                // through as null.
                action?.Invoke(CurrentData?.Url);
            };
        }

        private void BindSecurityTagCursor(SecurityTag tag)
        {
            // Captures the control's cursor at binding time. Entering a tag sets the hand cursor
            // on the whole control, and leaving puts the captured cursor back.
            Cursor OldCursor = Cursor;
            tag.MouseEnter += (object sender, MouseEventArgs e) =>
            {
                Cursor = Cursors.Hand;
                e.Handled = true;
            };
            tag.MouseLeave += (object sender, MouseEventArgs e) =>
            {
                Cursor = OldCursor;
                e.Handled = true;
            };
        }

        public FlashNewsDataItem CurrentData
        {
            get => _Data;
            // Every assignment rebuilds the display through UpdateUI, which reads the value's
            // members at once, so the value must not be null.
            set
            {
                _Data = value;
                UpdateUI(_Data);
            }
        }

        private void UpdateUI(FlashNewsDataItem data)
        {
            var date = data.Date;
            // Shows HH:mm when the item's date is the server's current day and MM-dd otherwise. An
            // item with a blank or unconvertible Ctime falls back to that day's midnight and so
            // shows 00:00.
            TimeLabel.Text = (date.Date.CompareTo(Weldalio.Sdk.NewProtocol.DataCenter.ServerTimeV2.Date) == 0) ? date.ToString("HH:mm") : date.ToString("MM-dd");
            TitleLabel.Text = Languages.GetCurrentLanguageText(data.Title);
            DigestLabel.Text = Languages.GetCurrentLanguageText(data.Digest);
            // Important items (Color "2") get Blue7 on time and title, others get Gray9, and the
            // digest is always Gray8. SetResourceReference keeps each brush tied to its resource
            // key, so a change to that resource updates the text.
            if (data.ColorMark)
            {
                TimeLabel.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.Blue7);
                TitleLabel.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.Blue7);
            }
            else
            {
                TimeLabel.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.Gray9);
                TitleLabel.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.Gray9);
            }
            DigestLabel.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.Gray8);

            // Both the list and StockPanel.Children are cleared, so setting new data replaces the
            // tags already shown.
            SercurityTagList.Clear();
            StockPanel.Children.Clear();
            // A null Stock is treated as an empty list.
            foreach (var item in data.Stock ?? Enumerable.Empty<FlashNewsDataStock>())
            {
                // A null tag means a bad or repeated security. Adding each kept tag to
                // SercurityTagList inside the loop is what lets a later duplicate in the same
                // Stock list be caught.
                var tag = CreateSecurityTagPanel(item);
                if (tag == null)
                    continue;
                StockPanel.Children.Add(tag);
                SercurityTagList.Add(tag);
            }
        }

        private SecurityTag CreateSecurityTagPanel(FlashNewsDataStock stcok)
        {
            var security = new Security(stcok.StockMarket, stcok.StockCode);
            // Equality with existing tags uses Security's == operator; a security that fails
            // IsNullOrBad or is already listed yields null and no tag.
            if (Security.IsNullOrBad(security) || SercurityTagList.Any(tag => tag.Security == security))
                return null;

            var tag = new SecurityTag(security, FieldValueFormat.General, FieldValueColor.ColoredText, isEnableClick: false);
            tag.SetSecurityName(Languages.GetCurrentLanguageText(stcok.Name));
            tag.Margin = new Thickness(4, 4, 4, 0);
            tag.MinWidth = 116;
            tag.Interval = 4;
            // The click handler captures this security, switches the main widget to the quotation
            // page first, and then runs keyboard_elf_result_cast with the main window as target.
            tag.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
            {
                var args = new KeyboardElfResultCastArgs()
                {
                    new_security = security,
                };
                ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
            };

            // 绑定Cursor
            BindSecurityTagCursor(tag);
            return tag;
        }
    }
}
