/*
 * Builds a detail card for one indicator from an IndexCard. The top section has a return button, a
 * toggle button, and a header with the name, tags, a description read from a file, the author and
 * the creation time. Below it, a panel switches between a screenshot view and a read-only source
 * view. The constructor builds both sections into main_stack and sets it as Content, so
 * MainChildren and Content are the same panel. Clicks reach the owner through the
 * ReturnButtonClick and SetUpHappended delegates, and each user action is reported through
 * WeldalioBratenor with the index name and an action word.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Image = System.Windows.Controls.Image;
using Label = System.Windows.Controls.Label;
using Path = System.IO.Path;
using UserControl = System.Windows.Controls.UserControl;
using System.Windows.Input;
using Weldalio.Sdk;
using PageNames = Weldalio.Context.Misc.PageNames;
using Weldalio.Sdk.Tip;
using Weldalio.Core.Protocols;
using Weldalio.Widgets.Charting.IndexManager;
using Border = System.Windows.Controls.Border;
using Button = System.Windows.Controls.Button;
using ListBox = System.Windows.Controls.ListBox;
using UIElement = System.Windows.UIElement;

namespace Weldalio.Widgets
{
    class IndexDetailWatch : Card
    {
        #region overrides

        /// <summary>
        /// Card data passed to the constructor; every section reads from it, and CurIndexCard
        /// returns it.
        /// </summary>
        IndexCard indexCard;
        public string name;
        /// <summary>
        /// Only root and parent_window accept assignment; setting MainChildren, CurIndexCard or
        /// whereAmI throws NotImplementedException, and whereAmI always reports Normal.
        /// </summary>
        public override UIElement MainChildren { get { return main_stack; } set { throw new NotImplementedException(); } }
        public override IndexCard CurIndexCard { get { return indexCard; } set { throw new NotImplementedException(); } }
        private UIElement rot;
        public override UIElement root { get { return rot; } set { rot = value; } }
        public override WhereAmI whereAmI { get { return WhereAmI.Normal; } set { throw new NotImplementedException(); } }
        private WeldalioWindow _parent_window;
        public override WeldalioWindow parent_window { get { return _parent_window; } set { _parent_window = value; } }


        #endregion

        #region 私有字段
        /// <summary>
        /// 顶部按钮的返回事件触发
        /// </summary>

        ReturnButtonClick returnClick;
        /// <summary>
        /// Owner callbacks, possibly null, so every call goes through ?.Invoke; setUpHappended is
        /// also handed to SolveSetupEvent when installing.
        /// </summary>
        SetUpHappended setUpHappended;
        /// <summary>
        /// Both views are created in CreateMidUI, and TagCheckChanged shows only one at a time.
        /// </summary>
        private ImageShowView iamgeshow;
        private OringinCodeView oringinCode;
        /// <summary>
        /// Fixed-width panel that receives the top bar and header from TopUI, then the image/code
        /// panel from CreateMidUI, and becomes the card's Content.
        /// </summary>
        private StackPanel main_stack = new StackPanel { Width = 820 };

        #endregion
        #region 构造函数
        /// <summary>
        /// parent becomes root and, when it is a WeldalioWindow, parent_window too; otherwise
        /// parent_window is null. TopUI must run before CreateMidUI, because each appends to
        /// main_stack and that order sets the vertical layout.
        /// </summary>
        public IndexDetailWatch(IndexCard cardinfo, UIElement parent, ReturnButtonClick returnClick, SetUpHappended setUpHappended)
        {
            root = parent;
            parent_window = parent as WeldalioWindow;
            name = cardinfo.IndexId;
            indexCard = cardinfo;
            TopUI();

            //中间页面
            CreateMidUI();

            Content = main_stack;

            // The delegates are stored after the UI is built; this works because the click
            // handlers read these fields only when a click happens, not when they are attached.
            this.returnClick = returnClick;
            this.setUpHappended = setUpHappended;

            Padding = new Thickness(8);

        }

        #endregion

        #region 创建UI控件


        /// <summary>
        /// /创建顶部
        /// </summary>
        public void TopUI()
        {

            // Header block holding the name, tags, description and footer; it is added to
            // main_stack after the button bar.
            StackPanel second_stack = new StackPanel { Margin = new Thickness(0, 8, 0, 0) };
            second_stack.SetBackgroundKey(BrushKeys.F2);

            // LastChildFill is false, so the return button stays at the left edge and the toggle
            // at the right, with empty space between them.
            DockPanel dockPanel = new DockPanel
            {

                LastChildFill = false,
                Margin = new Thickness(0)

            };


            Button cancelBtn = new Button
            {

                Cursor = Cursors.Hand,
                BorderThickness = new Thickness(1),
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
            };
            cancelBtn.set_ui_text("Common.Return");
            cancelBtn.Width = 80;
            cancelBtn.Height = 30;

            cancelBtn.SetBorderBrushKey(BrushKeys.DataUnchanged);
            cancelBtn.SetForegroundKey(BrushKeys.DataUnchanged);
            cancelBtn.Click += (object sender, RoutedEventArgs e) =>
            {
                // The owner is told first, then the "back" action is reported with the index name.
                returnClick?.Invoke();
                WeldalioBratenor.Current.SendActionRightNow(25073, PageNames.QuotationPage, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None, "indexstore", "all", indexCard.index_name, "back");

            };

            dockPanel.AddChild(cancelBtn, Dock.Left);


            // The label depends on isSetup and also acts as the button's state: Btn_save_Click
            // switches on this exact text, so these strings must match its case labels.
            Button saveBtn = new Button()
            {
                Content = indexCard.isSetup ? "卸载" : "安装",
                Width = 80,
                Height = 30,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(0, 0, 8, 0),

                Cursor = Cursors.Hand,
            };
            // Only the not-installed state gets the T2 highlight background.
            if (!indexCard.isSetup)
            {

                saveBtn.SetBackgroundKey(BrushKeys.T2);
            }

            saveBtn.Click += Btn_save_Click;

            dockPanel.AddChild(saveBtn, Dock.Right);


            main_stack.Children.Add(dockPanel);

            TextBlock head_text = new TextBlock()

            {
                Text = Languages.GetCurrentLanguageText(indexCard.index_name),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(8, 8, 0, 0)
            };
            second_stack.Children.Add(head_text);
            head_text.SetForegroundKey(BrushKeys.DataUnchanged);
            // i counts the tags so that only the first border has no left margin; with three tags
            // the margins are 0, 4 and 4.
            int i = 0;
            WrapPanel wrapPanel = new WrapPanel { Margin = new Thickness(8, 4, 0, 0) };
            foreach (var tagname in indexCard.Tags)
            {
                var border = CardBaseClass.CreateBorder(tagname);

                if (i == 0)
                {
                    border.Margin = new Thickness(0);
                }
                else
                {
                    border.Margin = new Thickness(4, 0, 0, 0);
                }

                wrapPanel.Children.Add(border);
                i++;
            }


            second_stack.Children.Add(wrapPanel);
            //描述
            var indexdesc = File.ReadAllText(indexCard.indexDesc, Encoding.Default);

            // indexDesc is a file path whose contents are read with Encoding.Default, so a missing
            // file throws out of TopUI and the constructor. The fixed height of 120, with wrapping
            // and character ellipsis, clips long descriptions.
            TextBlock description = new TextBlock()
            {
                Margin = new Thickness(8, 4, 8, 0),
                Text = Languages.GetCurrentLanguageText(indexdesc),
                Height = 120,
                TextWrapping = TextWrapping.Wrap,
                TextTrimming = TextTrimming.CharacterEllipsis,
            };

            second_stack.Children.Add(description);


            //脚步行
            DockPanel dockPanelF = new DockPanel
            {
                LastChildFill = false,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(8, 0, 8, 8)

            };

      
            // This local shadows the public field name inside this method; it shows the author
            // text.
            Label name = new Label()
            {
                Content = Languages.GetCurrentLanguageText(indexCard.Author),
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(4, 0, 0, 0),
              
            };
            name.SetFontSizeKey(FontKeys.Small);

         
            Image headImage = new Image()
            {
                Height = 14,
                Width = 14

            };
            // If the icon fails to load, the error is logged, the image stays empty and the card
            // is still built.
            try
            {
                headImage.Source = WindowCaptionBar.CreateIconImageSource();

            }
            catch (Exception ex)
            {
                Logger.Error("IndexFlag logo_image loadfailed" + ex.Message);
            }

            dockPanelF.AddChild(headImage, Dock.Left);
            dockPanelF.AddChild(name, Dock.Left);
            // CreateTime is docked on the right, opposite the icon and author.
            Label name1 = new Label()
            {
                Content = indexCard.CreateTime,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center
            };

            dockPanelF.AddChild(name1, Dock.Right);

            second_stack.Children.Add(dockPanelF);

            main_stack.Children.Add(second_stack);

        }

        /// <summary>
        /// 该UI显示详情，指标截图，指标源代码
        /// </summary>
        private void CreateMidUI()
        {
            // Outer panel: the two tab headers docked at the top, the image view under them, and
            // the code view docked at the bottom.
            DockPanel dockPanel = new DockPanel
            {
                Margin = new Thickness(0, 10, 0, 10),
                LastChildFill = false
            };

            
            DockPanel dockPanelHead = new DockPanel
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(0,10,0,10),
                LastChildFill = false
            };

            // The Name value is the key TagCheckChanged switches on. IsChecked is set before the
            // Checked handler is attached, so building the card reports no tab action.
            WeldalioTag img = new WeldalioTag
            {
                Name = "img",
                BorderThickness = new Thickness(0),
                Margin = new Thickness(0, 0, 5, 0),
                IsChecked = true
            };
            Label imgLabel = new Label()
            {

                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Left,


            };
            imgLabel.set_ui_text("IndexManager.DisplayDiagram");
            imgLabel.SetFontSizeKey(FontKeys.Big);
            imgLabel.SetForegroundKey(BrushKeys.DataUnchanged);
            img.Content = imgLabel;

            img.Checked += TagCheckChanged;
            dockPanelHead.AddChild(img, Dock.Left);


            // Its Name must match the "code" case in TagCheckChanged.
            WeldalioTag code = new WeldalioTag
            {
                Name = "code",
                Margin = new Thickness(5, 0, 0, 0),
                BorderThickness = new Thickness(0),
            };
            Label codeLabel = new Label()
            {

                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Left,


            };
            codeLabel.set_ui_text("IndexManager.SourceCode");
            codeLabel.SetFontSizeKey(FontKeys.Big);
            codeLabel.SetForegroundKey(BrushKeys.DataUnchanged);
            code.Content = codeLabel;
            code.Checked += TagCheckChanged;
            dockPanelHead.AddChild(code, Dock.Left);

            dockPanel.SetBackgroundKey(BrushKeys.F2);
            dockPanel.AddChild(dockPanelHead, Dock.Top);

            //图片展示区
            iamgeshow = new ImageShowView(indexCard.DetailsImages)
            {
                Margin = new Thickness(1),
                Height = 300,
                Visibility = Visibility.Visible,
            };
            // Both views are 300 high; the image view starts visible and the code view starts
            // collapsed.
            iamgeshow.IndexName = this.indexCard.index_name;
            dockPanel.AddChild(iamgeshow, Dock.Top);

            //代码展示区
            oringinCode = new OringinCodeView(indexCard.PyOringinCode)
            {
                Margin = new Thickness(1),
                Height = 300,
                MaxWidth = main_stack.MaxWidth,
                Visibility = Visibility.Collapsed,
            };
            oringinCode.SetBackgroundKey(BrushKeys.F1);
           

            dockPanel.AddChild(oringinCode, Dock.Bottom);

            main_stack.Children.Add(dockPanel);
            dockPanel.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            dockPanel.SetResourceReference(Border.BorderBrushProperty, BrushKeys.DataUnchanged);
        }

        /// <summary>
        /// Switches on the sender's Name, so the sender must be a WeldalioTag. Visibility is
        /// swapped only when both views exist, but the tab action is reported either way; unknown
        /// names do nothing.
        /// </summary>
        private void TagCheckChanged(object sender, RoutedEventArgs e)
        {
            string tagname = (sender as WeldalioTag).Name;
            switch (tagname)
            {
                case "img":
                   
                    if (iamgeshow != null && oringinCode!=null)
                    {
                        iamgeshow.Visibility = Visibility.Visible;
                        oringinCode.Visibility = Visibility.Collapsed;
                    }
                    WeldalioBratenor.Current.SendActionRightNow(25073, PageNames.QuotationPage, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None, "indexstore", "all", indexCard.index_name, "imagetab");
                    break;
                case "code":
                  
                    if (oringinCode != null && iamgeshow != null)
                    {
                        iamgeshow.Visibility = Visibility.Collapsed;
                        oringinCode.Visibility = Visibility.Visible;
                       
                    }
                    WeldalioBratenor.Current.SendActionRightNow(25073, PageNames.QuotationPage, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None, "indexstore", "all", indexCard.index_name, "codetab");
                    break;

                default:
                    break;
            }

        }

        #endregion
        /// <summary>
        /// Dispatches on the button's current label text rather than on indexCard.isSetup, so the
        /// label is the only state that carries across clicks.
        /// </summary>
        private void Btn_save_Click(object sender, RoutedEventArgs e)
        {
            string content = (sender as Button).Content as string;

            switch (content)
            {
                case "卸载":

                    // DeleteIndex gets the folder BaseDir/users/<current
                    // user>/function/candle/<index_name> and returns whether the delete succeeded.
                    if (IndexFileTools.DeleteIndex(Path.Combine(IndexFileTools.BaseDir, "users", Helpers.GetCurUserName(), "function", "candle", indexCard.index_name)))
                    {
                        TippBox.Show("Common.TipBox.UnInstallSuccessful", root);
                        //对应的用户xml文件中将这条数据删除
                        IndexFileTools.XmlDeleter(Path.Combine(IndexFileTools.BaseDir, "users", Helpers.GetCurUserName(), "UserIndexConfig.xml"), Helpers.GetCurUserName(), indexCard.IndexId);
                        // The owner is notified only after a successful delete, with the Uninstall
                        // type, this card and false.
                        setUpHappended?.Invoke(new SetStruct
                        {
                            IndexID = indexCard.IndexId,
                            intallType = IntallType.Uninstall

                        }, this, false);
                    }
                    else
                    {
                        // When the delete fails, the user's config entry is still removed. In both
                        // branches the label then switches to the install text, so the next click
                        // takes the other case.
                        IndexFileTools.XmlDeleter(Path.Combine(IndexFileTools.BaseDir, "users", Helpers.GetCurUserName(), "UserIndexConfig.xml"), Helpers.GetCurUserName(), indexCard.IndexId);
                    }
                    (sender as Button).Content = "安装";
                    (sender as Button).SetBackgroundKey(BrushKeys.T2);
                    WeldalioBratenor.Current.SendActionRightNow(25073, PageNames.QuotationPage, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None, "indexstore", "all", indexCard.index_name, "tabuninstall");
                    break;
                case "安装":
                    (sender as Button).Content = SolveSetupEvent(setUpHappended);
                    // CurIndexCard returns the same indexCard used elsewhere in this class.
                    WeldalioBratenor.Current.SendActionRightNow(25073, PageNames.QuotationPage, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None, "indexstore", "all", CurIndexCard.index_name, "tabinstall");
                    break;
            }

        }
    }
}
