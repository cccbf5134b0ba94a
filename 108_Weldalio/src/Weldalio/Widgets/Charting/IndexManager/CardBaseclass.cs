/*
 * Builds one fixed-size card for an index entry, with a resting face and a blurred hover overlay
 * that share one border. The constructor builds the resting face (cover, setup flag, name, tags,
 * author), then the overlay (name, tags, description read from a file, and an install/uninstall
 * button). It then stacks both in one dock panel. Hovering swaps between them and grows the border
 * by 8 pixels. The button's caption is the only state that decides which action a click runs, so
 * LabelText, AddFlag and DeleteFlag must keep caption, background and flag in step.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Tip;
using PageNames = Weldalio.Context.Misc.PageNames;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace Weldalio.Widgets.Charting.IndexManager
{
    public class CardBaseClass : Card
    {
        Border border;
        DockPanel maindock;
        DockPanel LeaveShowView;
        DockPanel EnterShowView;

        Image image;
        Image imageIcon;
        public event SetUpHappended setUpHappended;
        public event HandleCardCheck Chekced;
        public IndexCard Cardinfo;


        Label container;
        /// <summary>
        /// Setting the install caption gives the button the T1 background and hides the setup flag.
        /// Any other text gives T2 and shows the flag. It writes to btn and label, which exist only
        /// after BlurryReasonToolTip has run in the constructor. The stored text starts as the
        /// install caption whatever isSetup says.
        /// </summary>
        public string LabelText
        {
            get
            {
                return labelText;
            }
            set
            {
                labelText = value;
                if (value == "安装")
                {
                    btn.SetBackgroundKey(BrushKeys.T1);
                    label.Content = "安装";
                    DeleteFlag();
                    btn.CornerRadius = new CornerRadius(3);
                    return;
                }
                btn.SetBackgroundKey(BrushKeys.T2);
                label.Content = value;
                AddFlag();
                btn.CornerRadius = new CornerRadius(3);
            }
        }
        private string labelText = "安装";

        WhereAmI where;
        WeldalioWindow _parent_window;
        /// <summary>
        /// The card exposes the outer Label as its content; these overrides are read-only, and
        /// assigning them throws.
        /// </summary>
        public override UIElement MainChildren { get => container; set => throw new NotSupportedException(); }
        public override IndexCard CurIndexCard { get => Cardinfo; set => throw new NotSupportedException(); }
        public override UIElement root { get => Application.Current.MainWindow; set => throw new NotSupportedException(); }

        public override WhereAmI whereAmI { get => where; set => where = value; }
        public override WeldalioWindow parent_window { get => _parent_window; set => _parent_window = value; }

        /// <summary>
        /// The steps run in a fixed order. BlurryReasonToolTip reads border.Width and border.Height
        /// while they still hold 197 and 219, before any hover has resized them. The overlay is
        /// added after the resting face so that its negative top margin can pull it up over the
        /// face.
        /// </summary>
        public CardBaseClass(IndexCard card, UIElement parent, SetUpHappended setUpHappended)
        {
            border = new Border() {
                Height = 219,
                Width = 197,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                BorderThickness = new Thickness(1)
            
            };

            maindock = new DockPanel()
            {
                HorizontalAlignment = HorizontalAlignment.Center
            };
            LeaveShowView = new DockPanel() { 
                HorizontalAlignment = HorizontalAlignment.Center,
            
            };
            EnterShowView = new DockPanel() {
                HorizontalAlignment = HorizontalAlignment.Center,
                LastChildFill = false,
            
            };

            image = new Image()
            {
                Name = "Image",
                Width = 197,
                Height = 130,
                Stretch = Stretch.UniformToFill,
                Margin = new Thickness(0, -20, 0, 0),
            };

            imageIcon = new Image()
            {
                Name = "ImageIcon",
                Width = 20,
                Height = 20,
                HorizontalAlignment = HorizontalAlignment.Left,
            };

            // The host label is 8 pixels larger in each direction than the border, which leaves
            // room for the hover growth: 197x219 becomes 205x227, exactly this size.
            container = new Label()
            {
                Height = 219 + 8,
                Width = 197 + 8,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Content = border
            };

            _parent_window = parent as WeldalioWindow;
            border.SetBackgroundKey(BrushKeys.Transparent);
            Cardinfo = card;

            CreateLeaveShowViewLayout();
            CreateEnterShowViewLayout();

            border.MouseEnter += Border_MouseEnter;
            border.MouseLeave += Border_MouseLeave;
            BlurryReasonToolTip();

            maindock.AddChild(LeaveShowView, Dock.Top);
            maindock.AddChild(EnterShowView, Dock.Top);
            // A Z-index of 11 draws the overlay, which overlaps the resting face, on top of it.
            Panel.SetZIndex(EnterShowView, 11);
            border.Child = maindock;

            this.setUpHappended = setUpHappended;
            this.Loaded += CardBaseClass_Loaded;
        }
        /// <summary>
        /// The card check is raised only when the press did not come from a Label with content.
        /// Clicking the cover image raises it, while clicking the button caption or the author
        /// label does not. The border's preview event tunnels, so it runs before the button's own
        /// handler.
        /// </summary>
        private void CardBaseClass_Loaded(object sender, RoutedEventArgs e)
        {
            this.border.PreviewMouseLeftButtonDown += (sender1, e1) =>
            {
                if (!(e1.Source is Label label) || label.Content == null)
                {
                    Chekced?.Invoke(CurIndexCard);
                }
            };
        }

        private void CreateLeaveShowViewLayout()
        {
            // The cover and the flag are loaded in separate try blocks, so a bad cover address
            // does not leave the flag without an image. Errors are swallowed and the card is built
            // without the picture.
            try
            {
                BitmapImage bitmapImage = new BitmapImage(new Uri(Cardinfo.CoverImg));
                image.Source = bitmapImage;
            }
            catch (Exception)
            {
            }
            try
            {
                imageIcon.Source = new BitmapImage(new Uri(Path.Combine(IndexFileTools.BaseDir, "res", "setup_flag.png")));
            }
            catch (Exception)
            {
            }
            // Hidden rather than Collapsed keeps the flag's layout slot, so the cover does not
            // shift when the flag is toggled. Z-index 999 draws the flag above the cover, which
            // the negative top margin pulls up beneath it.
            imageIcon.Visibility = Visibility.Hidden;
            LeaveShowView.AddChild(imageIcon, Dock.Top);
            Panel.SetZIndex(imageIcon, 999);
            LeaveShowView.AddChild(image, Dock.Top);
            Panel.SetZIndex(image, 0);
            Label label_name = new Label()
            {
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                Padding = new Thickness(1),
                Margin = new Thickness(4, 4, 0, 0),
            };
            label_name.SetForegroundKey(BrushKeys.C2);
            label_name.Content = Cardinfo.index_name;
            LeaveShowView.AddChild(label_name, Dock.Top);

            WrapPanel wrapPanel = new WrapPanel();
            foreach (string item in Cardinfo.Tags)
            {
                // This local border is a tag chip and shadows the card's border field inside the
                // loop.
                Border border = CreateBorder(item);
                border.Margin = new Thickness(4, 4, 0, 0);
                wrapPanel.Children.Add(border);
            }
            LeaveShowView.AddChild(wrapPanel, Dock.Top);

            // Docking at the bottom pins the author row to the bottom edge, whatever height the
            // tag rows take above it.
            DockPanel dockPanel = new DockPanel() { Name = "author", LastChildFill = false,VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 8, 0, 0) };
            Label author = new Label()
            {
                Name = "author",
                Content = Cardinfo.Author,
                Margin = new Thickness(4,0, 0, 0),
            };
            author.SetFontSizeKey(FontKeys.Smaller);
            //作者头像
            var author_image = new Image()
            {
                Height = 12,
                Width = 12,
                Source = WindowCaptionBar.CreateIconImageSource(),
                Margin = new Thickness(0, 2, 0, 0),
            };

            dockPanel.AddChild(author_image, Dock.Left);
            dockPanel.AddChild(author, Dock.Left);
            LeaveShowView.AddChild(dockPanel, Dock.Bottom);
        }
        private void CreateEnterShowViewLayout()
        {
            border.SetBorderBrushKey(BrushKeys.L2);
        }
        /// <summary>
        /// This undoes every change made by Border_MouseEnter. The two handlers must stay paired,
        /// because each one shifts the size by 8 relative to the current value, not to a fixed
        /// size.
        /// </summary>
        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            EnterShowView.Visibility = Visibility.Collapsed;
            border.SetBorderBrushKey(BrushKeys.L2);
            LeaveShowView.Effect = null;


            border.Width -= 8;
            border.Height -= 8;
        }
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            EnterShowView.Visibility = Visibility.Visible;
            border.SetBorderBrushKey(BrushKeys.L3);
            // The blur applies only to the resting face, so the overlay stays sharp while the face
            // blurs behind it.
            LeaveShowView.Effect = new BlurEffect() { 
                Radius = 15,
                RenderingBias = RenderingBias.Performance,
            };

            border.Width += 8;
            border.Height += 8;
        }

        Border btn;
        public Label label;
        private void BlurryReasonToolTip()
        {
            // The overlay copies the border's resting size. A negative top margin equal to that
            // height lifts it from below the resting face onto it, for example -219 for the
            // 219-high border.
            EnterShowView.Width = border.Width;
            EnterShowView.Opacity = 0.9;
            EnterShowView.Height = border.Height;
            EnterShowView.Visibility = Visibility.Collapsed;
            EnterShowView.Margin = new Thickness(0,-border.Height,0,0);
            #region 内容重绘
            TextBlock name = new TextBlock()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(8, 16, 0, 0),
            };
            name.SetForegroundKey(BrushKeys.C2);
            name.Text = Languages.GetCurrentLanguageText(Cardinfo.index_name,false);
            EnterShowView.AddChild(name, Dock.Top);

            EnterShowView.SetBackgroundKey(BrushKeys.Transparent);

            WrapPanel wrapPanel = new WrapPanel() {
                Margin = new Thickness(8, 4, 8, 0),
            };

            // The counter gives the first tag chip no left margin and spaces each later chip 4
            // pixels to the left.
            int n = 0;
            
            foreach (string item in Cardinfo.Tags)
            {
                Border border = CreateBorder(item);
                if (n == 0)
                {
                    border.Margin = new Thickness(0,0, 0,0);
                }
                else
                {
                    border.Margin = new Thickness(4, 0, 0, 0);

                }
                wrapPanel.Children.Add(border);
                n++;
            }
            EnterShowView.AddChild(wrapPanel, Dock.Top);

            var desc = new TextBlock()
            {
                Margin = new Thickness(8, 4, 8, 0),
                MaxWidth = 181,
                MaxHeight = 100,
                TextTrimming = TextTrimming.CharacterEllipsis,
                TextWrapping = TextWrapping.Wrap
            };
            // indexDesc is opened as a file path and read with the system default encoding. If the
            // file cannot be opened, the exception leaves the constructor and no card is created.
            string result;
            using (StreamReader stdout = new StreamReader(Cardinfo.indexDesc, System.Text.Encoding.Default))
                result = stdout.ReadToEnd();
            desc.Text = Languages.GetCurrentLanguageText(result, false);
            desc.SetForegroundKey(BrushKeys.DataUnchanged);
            EnterShowView.AddChild(desc, Dock.Top);

            #endregion

            #region 增加最底部的按钮
            // isSetup picks the first caption and brush and sets the flag to match. Later changes
            // go through LabelText.
            if (Cardinfo.isSetup)
            {
                btn = CreateButton("卸载",BrushKeys.T2);
                AddFlag();
            }
            else
            {
                btn = CreateButton("安装", BrushKeys.T1);
                DeleteFlag();
            }

            btn.Margin = new Thickness(8);
            // The margin is 8 on each side, so the button is 197 - 16 = 181 wide, the same as the
            // description's MaxWidth.
            btn.Width = border.Width - 16;
            btn.Height = 30;
            EnterShowView.AddChild(btn, Dock.Bottom);
            btn.PreviewMouseLeftButtonDown += Btn_PreviewMouseLeftButtonDown;
            #endregion
        }

        /// <summary>
        /// The action is chosen from the button's current caption text, and any other caption does
        /// nothing. The uninstall path rebuilds the index folder under the current user's
        /// directory. It passes that folder to DeleteIndex and removes the index's entry from the
        /// user's UserIndexConfig.xml either way.
        /// </summary>
        private void Btn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string label = this.label.Content.ToString();
            if (label == "卸载")
            {
                string indexPath = System.IO.Path.Combine(new string[]
                {
                    IndexFileTools.BaseDir,
                    "users",
                    Helpers.GetCurUserName(),
                    "function",
                    "candle",
                    Cardinfo.index_name
                });

                bool isUnIndex = IndexFileTools.DeleteIndex(indexPath);
                // Only a successful delete shows the tip box and raises setUpHappended with an
                // uninstall record. A failed delete still resets the caption and removes the
                // config entry.
                if (isUnIndex)
                {
                    LabelText = "安装";
                    TippBox.Show("Common.TipBox.UnInstallSuccessful", root, PlacementMode.Center, 2);
                    setUpHappended?.Invoke(new SetStruct { IndexID = Cardinfo.IndexId, intallType = IntallType.Uninstall }, this, false);

                    IndexFileTools.XmlDeleter(System.IO.Path.Combine(IndexFileTools.BaseDir, "users", Helpers.GetCurUserName(), "UserIndexConfig.xml"), Helpers.GetCurUserName(), Cardinfo.IndexId);
                }
                else
                {
                    LabelText = "安装";

                    IndexFileTools.XmlDeleter(System.IO.Path.Combine(IndexFileTools.BaseDir, "users", Helpers.GetCurUserName(), "UserIndexConfig.xml"), Helpers.GetCurUserName(), Cardinfo.IndexId);
                }
                // The uninstall action report is sent whether or not the delete succeeded.
                WeldalioBratenor.Current.SendActionRightNow(25073, PageNames.QuotationPage, default(BratenorInputDevice), default(BratenorUserInput), default(BratenorBurying), new string[] { "indexstore", "all", Cardinfo.index_name, "uninstall" });


            }
            else if (label == "安装")
            {
                // The caption becomes whatever SolveSetupEvent returns, so that string decides
                // both the button colour and whether the flag is shown.
                LabelText = SolveSetupEvent(setUpHappended);

                WeldalioBratenor.Current.SendActionRightNow(25073, PageNames.QuotationPage, default(BratenorInputDevice), default(BratenorUserInput), default(BratenorBurying), new string[] { "indexstore", "all", CurIndexCard.index_name, "install" });
            }
        }
        public void AddFlag()
        {
            imageIcon.Visibility = Visibility.Visible;
        }
        public void DeleteFlag()
        {
            imageIcon.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// As a side effect, this stores the new caption Label in the public label field, which
        /// LabelText and the click handler later read.
        /// </summary>
        private Border CreateButton(string s,string brush)
        {
            Border btnBorder = new Border()
            {
                Name = "btn",
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                CornerRadius = new CornerRadius(3),

                Child = label = new Label()
                {
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    Content = s,
                    Padding = new Thickness(0)
                },
                Cursor = Cursors.Hand
            };
            btnBorder.SetBackgroundKey(brush);
            return btnBorder;
        }
        /// <summary>
        /// Builds a tag chip whose text is translated and cut off with an ellipsis beyond 56
        /// pixels. Both card faces use it.
        /// </summary>
        public static Border CreateBorder(string desc)
        {
            Border border = new Border() {
                BorderThickness = new Thickness(1),  
            };
            border.SetBackgroundKey(BrushKeys.F3);
            border.SetBorderBrushKey(BrushKeys.L1);
            TextBlock textBlock = new TextBlock()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Text = Languages.GetCurrentLanguageText(desc,false),
                MaxWidth = 56,
                TextTrimming = TextTrimming.CharacterEllipsis,
            };
            textBlock.SetFontSizeKey(FontKeys.Smaller);
            border.Child = textBlock;
            return border;
        }
    }
}
