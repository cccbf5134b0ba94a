/*
 * Builds a detail card for one indicator and handles installing or uninstalling it. The
 * constructor runs TopUI and then CreateMidUI, and both append to main_stack, so the card reads
 * top to bottom as action bar, info block, then a tabbed area. TagCheckChanged switches that area
 * between an image view and a read-only source view. Clicks, tab changes and install changes are
 * each reported through WeldalioBratenor.Current.SendActionRightNow with a label such as "back",
 * "tabuninstall" or "codetab".
 */
using Weldalio.Context.Misc;
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Weldalio.Sdk;
using Weldalio.Sdk.Tip;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets;

namespace Weldalio.DataVisualization.Component
{
    class IndicatorDetailWatch : Card
    {
        private IndexCard indexCard;
        public string name;
        StackPanel main_stack;

        /// <summary>
        /// These overrides expose state built in the constructor, and their setters throw
        /// NotSupportedException, so callers can read main_stack, the card and the fixed
        /// WhereAmI.Normal but cannot replace them.
        /// </summary>
        public override UIElement MainChildren { get => main_stack; set => throw new NotSupportedException(); }
        public override IndexCard CurIndexCard { get => indexCard; set => throw new NotSupportedException(); }
        public override UIElement root { get; set; }
        public override WhereAmI whereAmI { get => WhereAmI.Normal; set => throw new NotSupportedException(); }
        public override WeldalioWindow parent_window { get; set; }

        private ReturnButtonClick returnClick;
        private SetUpHappended setUpHappended;

        public IndicatorDetailWatch(IndexCard cardinfo, UIElement parent, ReturnButtonClick returnClick, SetUpHappended setUpHappended)
        {
            main_stack = new StackPanel() { Width = 820 };
            this.root = parent;
            // This is null when the parent is not a WeldalioWindow.
            this.parent_window = parent as WeldalioWindow;
            name = cardinfo.IndexId;
            indexCard = cardinfo;
            TopUI();
            CreateMidUI();
            this.Content = main_stack;
            // Both callbacks are stored after TopUI has attached its handlers. This works because
            // the back-button lambda reads the returnClick field only when clicked, not when it is
            // created.
            this.returnClick = returnClick;
            this.setUpHappended = setUpHappended;
            this.Padding = new Thickness(8.0);
        }
        /// <summary>
        /// Adds the action bar straight to main_stack, then fills topChild with the name, tags,
        /// description and author row and adds it afterwards, so the bar sits above the F2 block.
        /// </summary>
        public void TopUI()
        {
            StackPanel topChild = new StackPanel() { Margin = new Thickness(0, 8, 0, 0) };

            DockPanel topBar = new DockPanel() { LastChildFill = false, Margin = new Thickness(0.0) };
            topChild.SetBackgroundKey(BrushKeys.F2);//背景 F2

            Button button = new Button() { Width = 80, Height = 30, Cursor = Cursors.Hand, BorderThickness = new Thickness(1), Content = "返回", VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Center };
            button.SetBorderBrushKey(BrushKeys.DataUnchanged);
            button.SetForegroundKey(BrushKeys.DataUnchanged);
            button.Click += (sender, e) =>
            {
                returnClick?.Invoke();
                WeldalioBratenor.Current.SendActionRightNow(25073, PageNames.QuotationPage, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None, "indexstore", "all", indexCard.index_name, "back");
            };
            topBar.AddChild(button, Dock.Left);
            // The button's text is also its state: "卸载" when installed and "安装" otherwise.
            // Btn_save_Click branches on that exact text, so changing either label here means
            // changing it there too. Only the not-installed state gets the T2 background.
            Button btn_setup = new Button() { Content = indexCard.isSetup ? "卸载" : "安装", Width = 80, Height = 30, Margin = new Thickness(0, 0, 8, 0), Cursor = Cursors.Hand };
            btn_setup.VerticalContentAlignment = VerticalAlignment.Center;
            btn_setup.HorizontalContentAlignment = HorizontalAlignment.Center;
            if (!indexCard.isSetup)
            {
                btn_setup.SetBackgroundKey(BrushKeys.T2);
            }
            btn_setup.Click += Btn_save_Click;
            topBar.AddChild(btn_setup, Dock.Right);
            main_stack.Children.Add(topBar);
            TextBlock indexName = new TextBlock() { Text = indexCard.index_name, Margin = new Thickness(8, 8, 0, 0), VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Left };
            topChild.Children.Add(indexName);
            indexName.SetForegroundKey(BrushKeys.DataUnchanged);
            int i = 0;
            WrapPanel tag_s = new WrapPanel() { Margin = new Thickness(8, 4, 0, 0) };
            foreach (string item in indexCard.Tags)
            {
                Border border = CardBaseClass.CreateBorder(item);
                // The first tag gets no margin and each later one gets a 4-unit left gap, so tags
                // A, B and C get margins 0, 4 and 4.
                border.Margin = i == 0 ? new Thickness(0) : new Thickness(4, 0, 0, 0);
                tag_s.Children.Add(border);
                i++;
            }
            topChild.Children.Add(tag_s);
            // Reads indexDesc to its end as UTF-8. The fixed 120 height, with wrapping and
            // character ellipsis, cuts off long descriptions instead of growing the card.
            TextBlock textBlock = new TextBlock() { Text = new StreamReader(indexCard.indexDesc, Encoding.UTF8).ReadToEnd(), Margin = new Thickness(8, 4, 8, 0), Height = 120, TextWrapping = TextWrapping.Wrap, TextTrimming = TextTrimming.CharacterEllipsis };
            topChild.Children.Add(textBlock);
            // LastChildFill is false so the right-docked creation time stays at the right edge
            // instead of stretching. The icon and the author name dock left, in that order.
            DockPanel last = new DockPanel() { LastChildFill = false, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0, 8, 8) };
            Label name = new Label() { Content = indexCard.Author, Margin = new Thickness(4, 0, 0, 0), VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Center };
            name.SetFontSizeKey(FontKeys.Small);
            Image user = new Image() { Height = 14, Width = 14, Source = WindowCaptionBar.CreateIconImageSource() };
            last.AddChild(user, Dock.Left);
            last.AddChild(name, Dock.Left);
            Label label_time = new Label() { Content = indexCard.CreateTime, VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Center };
            last.AddChild(label_time, Dock.Right);
            topChild.Children.Add(last);
            main_stack.Children.Add(topChild);
        }

        /// <summary>
        /// Decides by the button text. For uninstall it calls DeleteIndex on users/&lt;current
        /// user&gt;/function/candle/&lt;index_name&gt; under BaseDir. If that returns true, it
        /// shows a tip, calls XmlDeleter on UserIndexConfig.xml with the user name and IndexId, and
        /// raises setUpHappended with IntallType.Uninstall. If it returns false, only XmlDeleter
        /// runs, with no tip and no callback. Both outcomes flip the button back to "安装" with the
        /// T2 background. For install, the value SolveSetupEvent returns becomes the new button
        /// text.
        /// </summary>
        private void Btn_save_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as Button).Content.ToString() == "卸载")
            {
                if (IndicatorFileManager.DeleteIndex(Path.Combine(IndicatorFileManager.BaseDir, "users", Helpers.GetCurUserName(), "function", "candle", indexCard.index_name)))
                {
                    TippBox.Show("Common.TipBox.UnInstallSuccessful", root);
                    IndexFileTools.XmlDeleter(Path.Combine(IndicatorFileManager.BaseDir, "users", Helpers.GetCurUserName(), "UserIndexConfig.xml"), Helpers.GetCurUserName(), indexCard.IndexId);
                    setUpHappended?.Invoke(new SetStruct() { IndexID = indexCard.IndexId, intallType = IntallType.Uninstall }, this, false);
                }
                else//未删除文件成功
                {
                    IndexFileTools.XmlDeleter(Path.Combine(IndicatorFileManager.BaseDir, "users", Helpers.GetCurUserName(), "UserIndexConfig.xml"), Helpers.GetCurUserName(), indexCard.IndexId);//删除用户数据信息
                }

                (sender as Button).Content = "安装";
                (sender as Button).SetBackgroundKey(BrushKeys.T2);
                WeldalioBratenor.Current.SendActionRightNow(25073, PageNames.QuotationPage, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None, "indexstore", "all", indexCard.index_name, "tabuninstall");
            }
            else
            {
                (sender as Button).Content = this.SolveSetupEvent(setUpHappended);
                WeldalioBratenor.Current.SendActionRightNow(25073, PageNames.QuotationPage, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None, "indexstore", "all", this.CurIndexCard.index_name, "tabinstall");
            }
        }

        /// <summary>
        /// Both fields are null until CreateMidUI creates them, and TagCheckChanged checks both
        /// before switching visibility.
        /// </summary>
        private ImageShowView iamgeshow = null;
        private OringinCodeView oringinCode = null;

        /// <summary>
        /// Builds the two-tab area. Tag "img" starts checked with the image view visible and the
        /// code view collapsed, so the initial state matches without running any handler.
        /// </summary>
        private void CreateMidUI()
        {
            DockPanel mid_stack = new DockPanel() { Margin = new Thickness(0, 10, 0, 10) };
            mid_stack.LastChildFill = false;
            DockPanel tag_stack = new DockPanel() { HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 10, 0, 10) };
            tag_stack.LastChildFill = false;
            WeldalioTag tag1 = new WeldalioTag() { BorderThickness = new Thickness(0), Margin = new Thickness(0, 0, 5, 0), Name = "img" };
            // IsChecked is set before Checked is subscribed, so building the card neither runs
            // TagCheckChanged nor sends the "imagetab" action.
            tag1.IsChecked = true;
            tag1.Checked += TagCheckChanged;
            Label state1 = new Label() { Content = "展示图", VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Left };
            state1.SetFontSizeKey(FontKeys.Big);
            state1.SetForegroundKey(BrushKeys.DataUnchanged);
            tag1.Content = state1;
            tag_stack.AddChild(tag1, Dock.Left);
            mid_stack.SetBackgroundKey(BrushKeys.F2);

            // TagCheckChanged branches on the Name values "img" and "code".
            WeldalioTag tag2 = new WeldalioTag() { BorderThickness = new Thickness(0), Margin = new Thickness(5, 0, 0, 0), Name = "code" };
            tag2.Checked += TagCheckChanged;
            Label state2 = new Label() { Content = "源代码", VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Left };
            state2.SetFontSizeKey(FontKeys.Big);
            state2.SetForegroundKey(BrushKeys.DataUnchanged);
            tag2.Content = state2;
            tag_stack.AddChild(tag2, Dock.Left);

            mid_stack.AddChild(tag_stack, Dock.Top);

            iamgeshow = new ImageShowView(indexCard.DetailsImages) { Margin = new Thickness(1), Height = 300, Visibility = Visibility.Visible };
            iamgeshow.IndexName = indexCard.index_name;
            mid_stack.AddChild(iamgeshow, Dock.Top);
            // OringinCodeView reads indexCard.PyOringinCode in its own constructor, so a missing
            // file throws while this card is being built.
            oringinCode = new OringinCodeView(indexCard.PyOringinCode) { Margin = new Thickness(1), Height = 300, MaxWidth = this.main_stack.MaxWidth, Visibility = Visibility.Collapsed };
            oringinCode.SetBackgroundKey(BrushKeys.F1);
            mid_stack.AddChild(oringinCode, Dock.Bottom);

            main_stack.Children.Add(mid_stack);
            mid_stack.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            mid_stack.SetResourceReference(Border.BorderBrushProperty, BrushKeys.DataUnchanged);
        }

        /// <summary>
        /// Runs only on Checked, not on Unchecked. Any tag not named "img" is treated as the code
        /// tab, and each call sends "imagetab" or "codetab" even if the views are not yet created.
        /// </summary>
        private void TagCheckChanged(object sender, RoutedEventArgs e)
        {
            if ((sender as WeldalioTag).Name == "img")
            {
                if (this.iamgeshow != null && this.oringinCode != null)
                {
                    this.iamgeshow.Visibility = Visibility.Visible;
                    this.oringinCode.Visibility = Visibility.Collapsed;
                }
                WeldalioBratenor.Current.SendActionRightNow(25073, PageNames.QuotationPage, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None, "indexstore", "all", indexCard.index_name, "imagetab");
            }
            else
            {
                if (this.iamgeshow != null && this.oringinCode != null)
                {
                    this.iamgeshow.Visibility = Visibility.Collapsed;
                    this.oringinCode.Visibility = Visibility.Visible;
                }
                WeldalioBratenor.Current.SendActionRightNow(25073, PageNames.QuotationPage, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None, "indexstore", "all", indexCard.index_name, "codetab");
            }
        }
    }
}
