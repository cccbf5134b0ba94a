/*
 * Builds a news list that sits beside an embedded browser and a summary panel. CreateItem wraps
 * each point in a ChooseWebItem row. Selecting a row loads its url in the browser, or, when the
 * url is null or empty, shows its title and summary in SummaryInfoShowCtrl, hiding the other view.
 * The row whose date and title equal the given KXYDLabel is preselected as it is created.
 * KXYDLabel is a separate hover box drawn as a colored date block followed by title text, with
 * brush keys swapped on mouse enter and leave.
 */
using Weldalio.DataVisualization.Interface;
using Weldalio.Resource.Cursors;
using Weldalio.Sdk;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.DataVisualization.Component
{
    public class ChooseWeb : UserControl
    {
        Thickness default_item_margin;
        Thickness default_border_thickness;
        SummaryInfoShowCtrl Summary_info ;
       
        private CefWinformBrowser modifySchemeCefWinform;
        void CreateItem(KxydSeriesPoint point, KXYDLabel label)
        {
            // Row size is fixed: the item is 249 wide inside a 251 wide ListBoxItem, and its grid
            // is 58 high inside the 60 high item.
            ChooseWebItem item = new ChooseWebItem(point.date_time, point.titile, point.url, point.Summary) { Height = 60, Width = 249 };
           
           
            ListBoxItem list_box_item = new ListBoxItem();
            list_box_item.Content = item;
            list_box_item.Margin = default_item_margin;
            list_box_item.BorderThickness = default_border_thickness;
            list_box_item.Width = 251;
            // The row joins the list before it can be selected: SelectedItem ignores an item the
            // list does not hold.
            list_box.Items.Add(list_box_item);
            // A match needs both the exact DateTime and the exact title, so a point differing in
            // either, for example by seconds, is not preselected. The matching row's content is
            // shown here directly, by the same url-or-summary rule selection_changed uses.
            if (label.timeText == point.date_time && point.titile == label.titleString)
            {
                if (!string.IsNullOrEmpty(item.url))
                {
                    modifySchemeCefWinform.Url = item.url;
                    modifySchemeCefWinform.Visibility = Visibility.Visible;
                    Summary_info.Visibility = Visibility.Collapsed;
                }
                else
                {
                    Summary_info.TitleLabel.Text = (list_box_item.Content as ChooseWebItem).Title;
                    Summary_info.SummaryLabel.Text = (list_box_item.Content as ChooseWebItem).Summary;
                    Summary_info.Visibility = Visibility.Visible;
                    modifySchemeCefWinform.Visibility = Visibility.Collapsed;
                }
                // The preselected row gets the T2 background and L3 border; the other rows get F3
                // and L2.
                list_box_item.SetResourceReference(ListBoxItem.BackgroundProperty, BrushKeys.T2);
                list_box_item.SetResourceReference(ListBoxItem.BorderBrushProperty, BrushKeys.L3);
                list_box.SelectedItem = list_box_item;
            }
            else
            {
                list_box_item.SetResourceReference(ContentControl.BackgroundProperty, BrushKeys.F3);
                list_box_item.SetResourceReference(ContentControl.BorderBrushProperty, BrushKeys.L2);
            }
        }
        System.Windows.Controls.ListBox list_box; 
       public Weldalio.Core.Security code;
        /// <summary>
        /// Restores the plain F3/L2 look of the row that lost selection, then highlights the new
        /// row with T3/L3 and shows its url or summary.
        /// </summary>
        public void selection_changed(object obj,SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count > 0)
            {
                // RemovedItems holds the ListBoxItem rows themselves, because CreateItem fills the
                // list with ListBoxItem objects.
                ListBoxItem prior_item = e.RemovedItems[0] as ListBoxItem;
                prior_item.SetResourceReference(ListBoxItem.BackgroundProperty, BrushKeys.F3);
                prior_item.SetResourceReference(ListBoxItem.BorderBrushProperty, BrushKeys.L2);
            }
           
            object selected = list_box.SelectedItem;
            // The type test also skips the case where nothing is selected and SelectedItem is
            // null.
            if (selected is ListBoxItem)
            {
                ListBoxItem item = selected as ListBoxItem;
                item.SetResourceReference(ListBoxItem.BackgroundProperty, BrushKeys.T3);
                item.SetResourceReference(ListBoxItem.BorderBrushProperty, BrushKeys.L3);
                // A null or empty url falls back to the summary panel, the same rule CreateItem
                // applies.
                if (!string.IsNullOrEmpty((item.Content as ChooseWebItem).url))
                {
                    modifySchemeCefWinform.Url = (item.Content as ChooseWebItem).url;
                    modifySchemeCefWinform.Visibility = Visibility.Visible;
                    Summary_info.Visibility = Visibility.Collapsed;
                }
                else
                {
                    Summary_info.TitleLabel.Text = (item.Content as ChooseWebItem).Title;
                    Summary_info.SummaryLabel.Text = (item.Content as ChooseWebItem).Summary;
                    Summary_info.Visibility = Visibility.Visible;
                    modifySchemeCefWinform.Visibility = Visibility.Collapsed;
                }
               
            }
        }
        /// <summary>
        /// Releases the browser once; setting the field to null makes a second call do nothing.
        /// </summary>
        public void CefDisposed()
        {
            if (modifySchemeCefWinform != null)
            {
                modifySchemeCefWinform.CefDisposed();
                modifySchemeCefWinform = null;
            }
        }
    }



    /// <summary>
    /// Shows a title above a thin separator and a wrapping summary; the two TextBlocks are public
    /// so ChooseWeb writes their text directly.
    /// </summary>
    public class SummaryInfoShowCtrl : UserControl
    {
        public TextBlock TitleLabel = new TextBlock { Padding = new Thickness(6, 20, 6, 0), FontSize = 16 };
        public TextBlock SummaryLabel = new TextBlock { Padding = new Thickness(6, 20, 6, 0), TextWrapping = TextWrapping.Wrap };
        public SummaryInfoShowCtrl()
        {
            StackPanel panel = new StackPanel { Orientation = Orientation.Vertical };
            panel.Children.Add(TitleLabel);
            Separator sp = new Separator { Height = 1, VerticalAlignment = VerticalAlignment.Stretch };
            sp.SetResourceReference(Control.BackgroundProperty, BrushKeys.L2);
            panel.Children.Add(sp);
            panel.Children.Add(SummaryLabel);
            this.Content = panel;
        }
    }



    /// <summary>
    /// A two-row cell with the title wrapping in the top row and the date at the bottom right of
    /// the lower row. Title, Summary and url are kept as fields that ChooseWeb reads back when the
    /// row is selected.
    /// </summary>
    public class ChooseWebItem : UserControl
    {
        public string Title;
        public string Summary;
        Border boder = new Border { BorderThickness = new Thickness(0,0,0,0) };
        public string url;
        public ChooseWebItem(DateTime time, string Title, string url,string Summary)
        {
            this.Title = Title;
            this.url = url;
            this.Summary = Summary;
            var grid = new Grid()
            {
                Height = 58,
                Width = 245
            };

            boder.Child=grid;
            boder.SetResourceReference(Border.BorderBrushProperty, BrushKeys.Transparent);
            // Star heights 32 and 26 share the 58 high grid, so with the zero border the rows come
            // out 32 and 26 high.
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(32, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(26, GridUnitType.Star) });

            Label labelTitle = new Label() 
            { 
                Content = Title, 
                VerticalAlignment = VerticalAlignment.Top,
            };
            // Label has no TextWrapping of its own; setting the inherited TextBlock property lets
            // the text inside it wrap the title.
            labelTitle.SetValue(TextBlock.TextWrappingProperty, TextWrapping.Wrap);
            grid.Children.Add(labelTitle);
            labelTitle.SetForegroundKey(BrushKeys.C2);

            Label labelTime = new Label 
            { 
                Content = time.ToString("MM-dd"), 
                VerticalAlignment = VerticalAlignment.Bottom, 
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 0, 6, 0)
            };
            grid.Children.Add(labelTime);
            labelTime.SetFontSizeKey(FontKeys.Smaller);
            labelTime.SetForegroundKey(BrushKeys.C3);
            // Only the date moves to row 1; the title stays in the default row 0.
            Grid.SetRow(labelTime, 1);
            this.Content = boder;
        }
    }

    /// <summary>
    /// 描述全局资讯
    /// 鼠标移动到该资讯时的样式
    /// </summary>
    public class KXYDLabel : Border
    {
        /// <summary>
        /// Fixed size of every box, applied as Width and Height in the constructor.
        /// </summary>
        public readonly double CHeight = 60;
        public readonly double CWidth = 106;

        private TextBlock text = new TextBlock() { TextWrapping = TextWrapping.Wrap, TextTrimming = TextTrimming.WordEllipsis, Margin = new Thickness(2) };

        public DateTime timeText { get; set; } //资讯时间
        public string titleString { get; set; }//资讯的标题和摘要
        public string timeBrush { get; set; } = BrushKeys.Red4; //时间块，移动上去的色彩
        public string timeBrushLeave { get; set; } = BrushKeys.Red2;//时间块，移走的色彩
        public string timeTextBrush { get; set; } = BrushKeys.C1;//时间字的颜色   
        public string textBrushEnter { get; set; } = BrushKeys.Blue6;//移动上去，资讯文字的颜色
        public string textBrushLeave { get; set; } = BrushKeys.Gray7;//移走，资讯文字的颜色
        public string backGroundBrushLeave { get; set; } = BrushKeys.F1;//移走，资讯背景色
        public string backGroundBrushEnter { get; set; } = BrushKeys.F3;//移动上去，资讯背景色

        /// <summary>
        /// 资讯框的大小
        /// </summary>
        public KXYDLabel()
        {
            Width = CWidth;
            Height = CHeight;
            // The hover handlers sit on the inner TextBlock, so the highlight follows the pointer
            // over the text inside its 2-unit margin, not over the whole border.
            text.MouseEnter += this.KXYDLabel_MouseEnter;
            text.MouseLeave += this.KXYDLabel_MouseLeave;
            this.SetBackgroundKey(backGroundBrushLeave);
            this.SetBorderBrushKey(BrushKeys.L3);
            BorderThickness = new Thickness(1);
            Child = text;
        }


        /// <summary>
        /// 资讯设置为默认布局,时间块、资讯内容块
        /// </summary>
        public void SetDefaultLayout()
        {
            // Clearing first lets the layout be rebuilt without piling up runs. The order of the
            // two runs matters, because the hover methods take the first inline as the date block
            // and the last as the title.
            text.Inlines.Clear();

            text.TextWrapping = TextWrapping.Wrap;
            // 时间块
            Run titleTime = new Run() { Text = timeText.ToString("MMdd") };
            titleTime.SetForegroundKey(timeTextBrush);
            titleTime.SetResourceReference(Run.BackgroundProperty, timeBrushLeave);


            //资讯内容 标题 + 摘要
            Run run = new Run() { Text = Languages.GetCurrentLanguageText(titleString, false, false) };
            run.SetForegroundKey(textBrushLeave);
            text.Inlines.Add(titleTime);
            text.Inlines.Add(run);
            text.SetFontSizeKey(FontKeys.Smallest);
        }


        #region 资讯鼠标移动测试
        void KXYDLabel_MouseLeave(object sender, MouseEventArgs e)
        {
            OnMouseLeave();
        }

        void KXYDLabel_MouseEnter(object sender, MouseEventArgs e)
        {
            OnMouseEnter();
        }

        /// <summary>
        /// 移走，无高亮
        /// </summary>
        public void OnMouseLeave()
        {
            // Does nothing until SetDefaultLayout has added the runs.
            if (text.Inlines.Count > 0)
            {
                this.SetBackgroundKey(backGroundBrushLeave);
                (text.Inlines.Last() as Run).SetForegroundKey(textBrushLeave);
                Panel.SetZIndex(this, 0);
                (text.Inlines.First() as Run).SetResourceReference(Run.BackgroundProperty, timeBrushLeave);
            }
        }

        /// <summary>
        /// 移动上去高亮
        /// </summary>
        public void OnMouseEnter()
        {
            if (text.Inlines.Count > 0)
            {
                this.SetBackgroundKey(backGroundBrushEnter);
                (text.Inlines.Last() as Run).SetForegroundKey(textBrushEnter);
                // Z-index 300 lifts the hovered box above overlapping siblings in its panel;
                // leaving puts it back to 0.
                Panel.SetZIndex(this, 300);
                (text.Inlines.First() as Run).SetResourceReference(Run.BackgroundProperty, timeBrush);
            }
        }
        #endregion

    }
}
