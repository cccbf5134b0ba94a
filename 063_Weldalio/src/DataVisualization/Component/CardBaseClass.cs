/*
 * Builds a store card for one indicator. It has a resting view with a cover image, title, tag
 * chips and an author row. It also has a hover view that covers the card with the title, tags,
 * description text and an install or uninstall button. Mouse enter and leave show or collapse the
 * hover view, swap border brushes, blur the resting view and grow or shrink the border by 8. The
 * button's label text is the card's state: a click either deletes the indicator folder or passes
 * installing to SolveSetupEvent, and SetLabelText then updates the button colour and the installed
 * flag icon.
 */
using PageNames = Weldalio.Context.Misc.PageNames;
using Weldalio.Widgets;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Tip;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Microsoft.Win32;

namespace Weldalio.DataVisualization.Component
{
    public class CardBaseClass : Card
    {
        public string color_profile_name { get; set; }
        private Border border;
        private DockPanel maindock;
        private DockPanel LeaveShowView;
        private DockPanel EnterShowView;
        private Image image;
        private Image imageIcon;
        /// <summary>
        /// Indicator shown by the card; the layout builders and the button handler dereference it
        /// without a null check, so it must be assigned before any of them runs.
        /// </summary>
        public IndexCard Cardinfo=null;
        private Label container;
        /// <summary>
        /// Assigned only when the hover view is built, through CreateButton, so SetLabelText and
        /// the click handler need that step to have run first.
        /// </summary>
        private Border btn;
        /// <summary>
        /// Replaced by CreateButton each time a button is made, so it always points at the label
        /// inside the newest btn.
        /// </summary>
        public Label label;


        /// <summary>
        /// Only the exact install text counts as not installed: it gets the T1 brush and hides the
        /// flag, while any other value, such as "卸载", gets T2 and shows the flag; AddFlag and
        /// DeleteFlag need imageIcon to exist.
        /// </summary>
        public void SetLabelText(string value)
        {
            if (value == "安装")
            {
                btn.SetBackgroundKey(BrushKeys.T1);
                label.Content = "安装";
                DeleteFlag();
                btn.CornerRadius = new CornerRadius(3);
            }
            else
            {
                btn.SetBackgroundKey(BrushKeys.T2);
                label.Content = value;
                AddFlag();
                btn.CornerRadius = new CornerRadius(3);
            }

        }
        public override UIElement MainChildren
        {
            get
            {
                return container;
            }

            set
            {
               throw new NotImplementedException();
            }
        }
        public override IndexCard CurIndexCard
        {
            get
            {
                return Cardinfo;
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        public override UIElement root
        {
            get
            {
                return Application.Current.MainWindow;
            }

            set
            {
                throw new NotImplementedException();
            }
        }
        public override Weldalio.UI.Controls.WeldalioWindow parent_window
        {
            get;
            set;
        }
        public override WhereAmI whereAmI { get ; set ; }

        /// <summary>
        /// Raised after a successful uninstall with an Uninstall SetStruct and false; installs
        /// instead hand this same delegate to SolveSetupEvent.
        /// </summary>
        public event SetUpHappended setUpHappended;
        public event HandleCardCheck Chekced;

        /// <summary>
        /// A left press whose source is a Label with content does nothing. Any other press makes
        /// the Content access throw inside the try, and the catch then raises Chekced with the
        /// current card and records APM info.
        /// </summary>
        private void CardBaseClass_Loaded(object sender, RoutedEventArgs e)
        {
            
            border.PreviewMouseLeftButtonDown += (sender1, e1) =>
            {
                try
                {
                    var label = e1.Source as Label;
                    _ = label.Content.ToString();
                }
                catch (Exception ex)
                {
                    Chekced?.Invoke(this.CurIndexCard);
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "CardBaseClass", Business = "CardBaseClass_Loaded" }, ex);
                }
            };
        }
        /// <summary>
        /// A failed image load is only logged, and the rest of the layout is still built with that
        /// image left without a source.
        /// </summary>
        private void CreateLeaveShowViewLayout()
        {
            try
            {
                var bitmapsource = new BitmapImage(new Uri(Cardinfo.CoverImg));
                image.Source = bitmapsource;
            }
            catch (Exception e)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "CardBaseClass", Business = "CreateLeaveShowViewLayout" }, e);
            }
            try
            {
                imageIcon.Source= new BitmapImage(new Uri(System.IO.Path.Combine(IndicatorFileManager.BaseDir,"res","setup_flag.png")));
            }
            catch (Exception e)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "CardBaseClass", Business = "CreateLeaveShowViewLayout" }, e);
            }
            // The installed flag starts hidden and sits above the cover image by z-index 999
            // against 0, so showing it overlays the cover.
            imageIcon.Visibility = Visibility.Hidden;
            LeaveShowView.AddChild(imageIcon, Dock.Top);
            Panel.SetZIndex(imageIcon, 999);
            LeaveShowView.AddChild(image,Dock.Top);
            Panel.SetZIndex(image, 0);

            var title = new Label() { VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Left, Padding = new Thickness(1), Margin = new Thickness(4, 4, 0, 0) };
            title.SetForegroundKey(BrushKeys.C2);
            title.Content = Cardinfo.index_name;
            LeaveShowView.AddChild(title, Dock.Top);

            var tagpanel = new WrapPanel();
            // Each tag becomes a chip with a 4-pixel top and left gap; an empty Tags list leaves
            // an empty wrap panel.
            foreach (var tag in Cardinfo.Tags)
            {
                Border month_border = CreateBorder(tag);
                month_border.Margin = new Thickness(4, 4, 0, 0);
                tagpanel.Children.Add(month_border);
            }
            LeaveShowView.AddChild(tagpanel, Dock.Top);

            var authorpanel = new DockPanel() { Name = "author", LastChildFill = false, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 8, 0, 0) };
            var authorname = new Label() { Name = "author", Content = Cardinfo.Author, Margin = new Thickness(4, 0, 0, 0) };
            authorname.SetFontSizeKey(FontKeys.Smaller);
            var authorimg = new Image() { Height = 12, Width = 12, Source = WindowCaptionBar.CreateIconImageSource(), Margin = new Thickness(0, 2, 0, 0) };
            authorpanel.AddChild(authorimg, Dock.Left);
            authorpanel.AddChild(authorname, Dock.Left);
            // Docked to the bottom, the author row stays at the card's base whatever the title and
            // tag heights are.
            LeaveShowView.AddChild(authorpanel, Dock.Bottom);
        }
        private void CreateEnterShowViewLayout()
        {
            border.SetBorderBrushKey(BrushKeys.L2);
        }
        /// <summary>
        /// Undoes exactly what Border_MouseEnter applies, so the card returns to its resting size
        /// only while enter and leave alternate.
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
            // Blurs only the resting view, so the hover view drawn over it stays sharp.
            LeaveShowView.Effect = new BlurEffect() { Radius = 15, RenderingBias = RenderingBias.Performance };
            border.Width += 8;
            border.Height += 8;
        }

        /// <summary>
        /// Sizes the hover view to the border and starts it collapsed until the mouse enters.
        /// </summary>
        private void BlurryReasonToolTip()
        {
            EnterShowView.Width = border.Width;
            EnterShowView.Opacity = 0.9;
            EnterShowView.Height = border.Height;
            EnterShowView.Visibility = Visibility.Collapsed;
            // Pulling the view up by its own height lays it over the resting view; a 200-high
            // border gives a top margin of -200.
            EnterShowView.Margin = new Thickness(0, -border.Height, 0, 0);

            var title = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(8, 16, 0, 0) };
            title.SetForegroundKey(BrushKeys.C2);
            title.Text = Cardinfo.index_name;
            EnterShowView.AddChild(title, Dock.Top);
            EnterShowView.SetBackgroundKey(Weldalio.UI.BrushKeys.Transparent);
            var tagpanel = new WrapPanel() { Margin = new Thickness(8, 4, 8, 0)};
            int i = 0;
            foreach (var tag in Cardinfo.Tags)
            {
                Border month_border = CreateBorder(tag);
                // The first chip gets no left gap so it lines up with the panel's 8-pixel margin,
                // and later chips get 4 between them.
                month_border.Margin = i == 0 ? new Thickness(0, 0, 0, 0) : new Thickness(4, 0, 0, 0);
                tagpanel.Children.Add(month_border);
                i++;
            }
            EnterShowView.AddChild(tagpanel, Dock.Top);

            var desc = new TextBlock() { Margin = new Thickness(8, 4, 8, 0),  MaxWidth = 181, MaxHeight = 100, TextTrimming = TextTrimming.CharacterEllipsis, TextWrapping = TextWrapping.Wrap };
                                                                
            // indexDesc is opened as a file path and read whole as UTF-8, and any exception from
            // opening or reading it leaves this method.
            using (StreamReader sr = new StreamReader(Cardinfo.indexDesc, Encoding.UTF8))
            {
                desc.Text = sr.ReadToEnd();
            }
            desc.SetFontSizeKey(FontKeys.Small);
            desc.SetForegroundKey(BrushKeys.DataUnchanged);
            EnterShowView.AddChild(desc, Dock.Top);

            // The starting button text and flag come from isSetup, and creating the button also
            // replaces this.label.
            if (Cardinfo.isSetup)
            {
                btn = CreateButton("卸载", BrushKeys.T2);
                AddFlag();
            }
            else
            {
                btn = CreateButton("安装", BrushKeys.T1);
                DeleteFlag();
            }
            btn.Margin = new Thickness(8);
            // The button spans the border minus its 8-pixel margin on each side, so a 200-wide
            // border gives a 184-wide button.
            btn.Width = border.Width - 16;
            btn.Height = 30;
            EnterShowView.AddChild(btn, Dock.Bottom);
           
            btn.PreviewMouseLeftButtonDown += Btn_PreviewMouseLeftButtonDown;
        }

        /// <summary>
        /// Branches on the label text, so text that is neither uninstall nor install makes a click
        /// do nothing.
        /// </summary>
        private void Btn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            if (label.Content.ToString() == "卸载")
            {
                // Deletes BaseDir/users/<current user>/function/candle/<index_name>, and the bool
                // returned by DeleteIndex picks the branch below.
                var bool_result=IndicatorFileManager.DeleteIndex(System.IO.Path.Combine(IndicatorFileManager.BaseDir, "users", Helpers.GetCurUserName(),"function", "candle", Cardinfo.index_name));
                if (bool_result)
                {
                    SetLabelText("安装");
                    TippBox.Show("Common.TipBox.UnInstallSuccessful", root, System.Windows.Controls.Primitives.PlacementMode.Center, 2);
                    setUpHappended?.Invoke(new SetStruct() { IndexID = Cardinfo.IndexId, intallType = IntallType.Uninstall }, this, false);
                }
                else 
                {
                    // A failed delete keeps the uninstall text, and no uninstall notice or
                    // event is raised.
                    SetLabelText("卸载");
                }

                // The uninstall click is reported whether or not the delete succeeded.
                WeldalioBratenor.Current.SendActionRightNow(25073, PageNames.QuotationPage, BratenorInputDevice.OtherInput, BratenorUserInput.Other, BratenorBurying.Click, "indexstore", "all", Cardinfo.index_name, "uninstall");
            }
            else if (label.Content.ToString() == "安装")
            {
                // The text returned by SolveSetupEvent becomes the new label, so returning the
                // install text leaves the card shown as not installed.
                SetLabelText(SolveSetupEvent(setUpHappended));
                WeldalioBratenor.Current.SendActionRightNow(25073, PageNames.QuotationPage, BratenorInputDevice.OtherInput, BratenorUserInput.Other, BratenorBurying.Click, "indexstore", "all", this.CurIndexCard.index_name, "install");
            }
        }
        public void AddFlag()
        {
            this.imageIcon.Visibility = Visibility.Visible;
        }
        public void DeleteFlag()
        {
             this.imageIcon.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Besides returning the button border, this overwrites this.label, which SetLabelText and
        /// the click handler read later.
        /// </summary>
        private Border CreateButton(string s,string brush)
        {
            var border = new Border()
            {
                Name = "btn",
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                CornerRadius = new CornerRadius(3)
            };
            this.label = new Label() { VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Center, Padding = new Thickness(0) };
            label.Content = s;
            border.Child = this.label;
            border.SetBackgroundKey(brush);
            border.Cursor = Cursors.Hand;
            return border;
        }
        /// <summary>
        /// Static tag-chip builder used by both views; tag text wider than 56 is cut short with an
        /// ellipsis.
        /// </summary>
        public static Border CreateBorder(string desc)
        {
            var border = new System.Windows.Controls.Border()
            {
                BorderThickness = new Thickness(1),
            };
            border.SetBackgroundKey(BrushKeys.F3);
            border.SetBorderBrushKey(BrushKeys.L1);
            var textblock = new System.Windows.Controls.TextBlock()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Text = desc,
                MaxWidth = 56,
                TextTrimming = TextTrimming.CharacterEllipsis,
            };
            textblock.SetFontSizeKey(FontKeys.Smaller);
            border.Child = textblock;
            return border;
        }
    }
}
