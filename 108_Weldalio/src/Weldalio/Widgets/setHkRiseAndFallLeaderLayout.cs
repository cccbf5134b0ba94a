/*
 * Shows a horizontally scrolling strip of selectable cards, one for each security in a dictionary
 * of pushed quote fields. Nothing is drawn until the first SizeChanged event. On every size
 * change, reload_layout works out how many cards fit, DataConvert rebuilds the card models from
 * the shared dictionary, and handleUIdata redraws every card from scratch. Each card stacks a name
 * and percent row, a constituent-count row and a rise/flat/fall bar. Checking a card stores its
 * index in checkIndex, so the selection survives the next rebuild, and raises ThirdIndustryChanged
 * with that card's security.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace Weldalio.Widgets
{
    public class setHkRiseAndFallLeaderLayout : ScrollViewer
    {
        /// <summary>
        /// Data index of the card that is set checked on each rebuild; the constructor overwrites
        /// this default, and each card's Checked handler updates it.
        /// </summary>
        private int checkIndex = 0; //第一个股票默认高亮
        private readonly int minwidth; //一个矩形框最小宽度
        private readonly int minheight;//一个矩形框最小高度
        private readonly int margin; //矩形框间距
        /// <summary>
        /// Cards are always built at this fixed size, whatever the container width; the minimum
        /// sizes above only feed the fit count and the bar height.
        /// </summary>
        private double ActSingleRectWidth = 184;//实际矩形框的宽度
        private double ActSingleRectHeight = 60;//实际矩形框的高度
        public int CurShouldShowSmallCount { get; set; }//实际矩形框应该显示的小矩形个数
        /// <summary>
        /// Set by reload_layout; handleUIdata reads it only to choose the first card's margin.
        /// </summary>
        public int CurShouldShowWholeCount { get; set; }

        public delegate void ThirdIndustryChangedHandler(Security security);
        public event ThirdIndustryChangedHandler ThirdIndustryChanged;
        private readonly StackPanel mainPanel = new StackPanel() { Margin = new Thickness(8, 4, 8, 4), Orientation = Orientation.Horizontal };
        private List<LeadRiseOrLeadFall> dataList = new List<LeadRiseOrLeadFall>();
        /// <summary>
        /// Kept by reference and converted again on every resize, so changes to this dictionary
        /// appear only after the next size change.
        /// </summary>
        private Dictionary<Security, Dictionary<Field, object>> data;
        //入口
        public setHkRiseAndFallLeaderLayout(Dictionary<Security, Dictionary<Field, object>> data, int thirdIndustryCheckIndex)
        {
            // Stored here and read only inside DataConvert, which runs on each resize.
            this.data = data;
            checkIndex = thirdIndustryCheckIndex;
            minwidth = 180;
            minheight = 16;
            margin = 12;
            this.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            this.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
            this.Content = mainPanel;
            // Every resize rebuilds the whole panel, including all cards and their handlers.
            this.SizeChanged += (sender, e) => { reload_layout(e); };
        }
        //把data转换为list
        private List<LeadRiseOrLeadFall> DataConvert(Dictionary<Security, Dictionary<Field, object>> data)
        {

            // One model is produced per dictionary key, in the dictionary's enumeration order, and
            // that order fixes which card an index refers to.
            List<LeadRiseOrLeadFall> ueveDatas = new();
            foreach (Security securitiy in data.Keys)
            {
                LeadRiseOrLeadFall dir = new() { security = securitiy };
                try
                {
                    // Each field is looked up twice: once for the null test and once for the
                    // value. Because the result is dynamic, assigning it to an int or double
                    // property converts at runtime. A value with no implicit conversion throws
                    // into the catch below.
                    dir.Name = TryGetValue(QuoteFields.security_name, data[securitiy]) == null ? "--" : TryGetValue(QuoteFields.security_name, data[securitiy]);
                    dir.RiseCount = TryGetValue(QuoteFields.rise_count, data[securitiy]) == null ? 0 : TryGetValue(QuoteFields.rise_count, data[securitiy]);
                    dir.FallCount = TryGetValue(QuoteFields.fall_count, data[securitiy]) == null ? 0 : TryGetValue(QuoteFields.fall_count, data[securitiy]);
                    dir.Allcount = TryGetValue(QuoteFields.total_stock_count_in_current_kind, data[securitiy]) == null ? 0 : TryGetValue(QuoteFields.total_stock_count_in_current_kind, data[securitiy]);
                    dir.RisePercent = TryGetValue(QuoteFields.rise_percentage, data[securitiy]) == null ? 0 : TryGetValue(QuoteFields.rise_percentage, data[securitiy]);
                    // Example: 50 in the kind, 30 rising and 15 falling gives 5 flat.
                    dir.PingCount = dir.Allcount - dir.RiseCount - dir.FallCount;//总数减去上涨数和下跌数即为平盘数

                }
                catch (Exception ex)
                {
                    Logger.Warning($"三级行业标签数据转换出错{ex.StackTrace}", true);
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                    {
                        WidgetName = nameof(setHkRiseAndFallLeaderLayout),
                        Business = nameof(DataConvert)
                    }, ex);
                }
                // Added even after an exception, with whatever fields were set before it, so the
                // list length always equals the number of securities.
                ueveDatas.Add(dir);
            }
            return ueveDatas;
        }

        //根据Field获得受到推送的数据
        private dynamic TryGetValue(QuoteField field, Dictionary<Field, object> dictionaries)
        {
            try
            {
                if (dictionaries.TryGetValue(field, out var value))
                {
                    // A missing key, a null and DBNull all come back as null, so the caller falls
                    // back to its default.
                    if (value != DBNull.Value && value != null)
                    {
                        if (value is double)
                        {
                            if (double.IsNaN((double)value))
                            {
                                // NaN doubles become the integer 0, so a NaN never reaches the
                                // cards from this path.
                                return 0;
                            }
                        }
                        return value;
                    }

                    return null;
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        //当容器大小变化就重计算CurShouldShowWholeCount，并调整
        private void reload_layout(SizeChangedEventArgs e)
        {
            var newX = e.NewSize.Width;
            var newY = e.NewSize.Height;
            // The cast applies to newX before the division, so this is integer division. A width
            // of 500 gives 500/180 = 2, and a width of 100 gives 1 through the first branch.
            CurShouldShowWholeCount = newX / minwidth < 1 ? 1 : (int)newX / minwidth;

            dataList = DataConvert(data);
            handleUIdata(dataList);
        }

        //根据数据的长度动态展示Layout
        private void handleUIdata(List<LeadRiseOrLeadFall> responseList)
        {
            // The old cards are discarded; the new ones get fresh Checked handlers bound to models
            // from the current dataList.
            mainPanel.Children.Clear();
            mainPanel.VerticalAlignment = VerticalAlignment.Center;
            mainPanel.HorizontalAlignment = HorizontalAlignment.Stretch;
            for (int i = 0; i < responseList.Count; i++)
            {
                WeldalioTag rect = CreateSingleRect(responseList[i]);
                // Compared against the data index, not the panel child index, since the divider
                // added below shifts the children.
                if (i == checkIndex)//设置默认高亮
                {
                    rect.IsChecked = true;
                }
                if (i == 0)
                {
                    // A lone visible card gets no margin; otherwise the first card keeps half the
                    // gap (6) on its right.
                    rect.Margin = CurShouldShowWholeCount == 1 ? new Thickness(0) : new Thickness(0, 0, margin / 2, 0);
                }
                else if (i == 1)
                {
                    // A 1px divider goes between the first and second cards only, so the first
                    // card is set apart from the rest.
                    Border border = new Border()
                    {
                        BorderThickness = new Thickness(1),
                        Margin = new Thickness(6, 0, 6, 0),
                    }.SetBorderBrushKey(BrushKeys.L2);
                    mainPanel.Children.Add(border);
                    rect.Margin = new Thickness(margin / 2, 0, margin / 2, 0);
                }
                else if (i == responseList.Count - 1)
                {
                    rect.Margin = new Thickness(margin / 2, 0, 0, 0);
                }
                else
                {
                    rect.Margin = new Thickness(margin / 2, 0, margin / 2, 0);
                }
                mainPanel.Children.Add(rect);

            }
        }
        //制作一个矩形框
        private WeldalioTag CreateSingleRect(LeadRiseOrLeadFall item)
        {
            WeldalioTag rect = new WeldalioTag() { Padding = new Thickness(4), Width = ActSingleRectWidth, Height = ActSingleRectHeight }.SetBackgroundKey(BrushKeys.F1);
            rect.Checked += (sender, e) =>
            {
                // The item object comes from the current dataList, so IndexOf returns its position
                // in the rebuilt list.
                checkIndex = dataList.IndexOf(item);
                ThirdIndustryChanged?.Invoke(item.security);
            };
            rect.Content = SetSingleRectContent(item);
            return rect;
        }
        //把相关内容组合在一起，上中下
        private UIElement SetSingleRectContent(LeadRiseOrLeadFall item)
        {
            StackPanel sp = new StackPanel();
            UIElement up = CreateItem(item.Name, item.RisePercent, item);//上面
            // The bar spans the card width minus the 4px padding on each side: 184 − 8 = 176.
            RiseFallCompare bottom = new RiseFallCompare(new List<int>() { item.RiseCount, item.PingCount, item.FallCount })
            {
                Altitude = minheight,
                Length = ActSingleRectWidth - 8
            };//下面

            DockPanel center = CreateCenterLab(item);//中间
            // Children are added in top, center, bottom order, even though the bar object is
            // created before the center row.
            sp.Children.Add(up);
            sp.Children.Add(center);
            sp.Children.Add(bottom);
            return sp;
        }
        //中间的带标签
        private DockPanel CreateCenterLab(LeadRiseOrLeadFall item)
        {
            // With LastChildFill off, the right-docked count keeps its size and stays at the right
            // edge instead of stretching.
            DockPanel center = new DockPanel() { LastChildFill = false };
            // Anything outside the JalsavanIndex market gets the extra "细分行业" tag on the left, with the
            // stock count docked to the right.
            if (!item.security.Market.Equals(Markets.JalsavanIndex))//非指数的特殊处理
            {
                Label leftLab = new Label() { BorderThickness = new Thickness(1), Content = "细分行业" };
                center.AddChild(leftLab, Dock.Left);
                TextBlock rightLab = new TextBlock() { Text = $"成分股{(item.Allcount <= 0 ? "--" : item.Allcount.ToString())}只" }.SetForegroundKey(BrushKeys.C2);
                center.AddChild(rightLab, Dock.Right);
            }
            else
            {
                // Index securities get only the count text, docked left; a count of zero or less
                // shows "--".
                TextBlock rightLab = new TextBlock() { Text = $"共有成分股{(item.Allcount <= 0 ? "--" : item.Allcount.ToString())}只" }.SetForegroundKey(BrushKeys.C2);
                center.AddChild(rightLab, Dock.Left);
            }
            return center;

        }

        //左边名称，右边涨幅
        private UIElement CreateItem(string name, double risePercent, LeadRiseOrLeadFall item, bool isLarge = false)
        {
            // Star widths 5:4 give the name 5/9 of the row and the percent 4/9.
            var grid = new Grid() { Margin = new Thickness(0) }
            .AddColumn(new GridLength(5, GridUnitType.Star)).AddColumn(new GridLength(4, GridUnitType.Star)).SetBackgroundKey(BrushKeys.Transparent);
            if (string.IsNullOrEmpty(name))
                name = "--";
            var sName = new ShowTipTextBlock() //左边文字
            {
                Text = name,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center
            }.SetForegroundKey(Helpers.GetSelfStockBrushColorKey(item.security));
            Label lab = new Label();
            SetLabelText(lab, risePercent);

            // The default, isLarge false, uses the smaller font for both texts.
            if (!isLarge)
            {
                sName.SetFontSizeKey(FontKeys.Smaller);
                lab.SetFontSizeKey(FontKeys.Smaller);
            }
            else
            {
                sName.SetFontSizeKey(FontKeys.Normal);
                lab.SetFontSizeKey(FontKeys.Normal);
            }

            grid.AddChild(sName, 0, 0);
            grid.AddChild(lab, 1, 0);
            return grid;

        }


        //展示上涨幅度
        private void SetLabelText(Label label, double perc)
        {
            // Examples: 1.234 shows "+1.23%" in the rise brush, −0.5 shows "-0.50%" in the fall
            // brush, and 0 shows "0.00%" in C2.
            if (perc > 0)
            {
                label.SetForegroundKey(BrushKeys.DataRise);
                label.Content = "+" + perc.ToString("0.00") + "%";
            }
            else if (perc < 0)
            {
                label.SetForegroundKey(BrushKeys.DataFall);
                label.Content = perc.ToString("0.00") + "%";
            }
            else
            {
                // NaN fails both comparisons above, so it lands here and shows "--".
                label.Content = double.IsNaN(perc) ? "--" : perc.ToString("0.00") + "%";
                label.SetForegroundKey(BrushKeys.C2);
            }

            label.HorizontalAlignment = HorizontalAlignment.Right;
            label.VerticalAlignment = VerticalAlignment.Center;
        }
        /// <summary>
        /// Holds the values for one card; Name stays "--" unless conversion sets it.
        /// </summary>
        private class LeadRiseOrLeadFall
        {
            public Security security;
            public string Name { get; set; } = "--";
            public int RiseCount { get; set; }

            public int FallCount { get; set; }

            public int PingCount { get; set; }

            public int Allcount { get; set; }
            public double RisePercent { get; set; }
        }

        private void OnLayoutSizeChanged(object sender, SizeChangedEventArgs e)
        {
            reload_layout(e);
        }
    }
}
