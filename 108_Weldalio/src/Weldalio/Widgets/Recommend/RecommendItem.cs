/*
 * Shows one stock as a row of a recommendation grid, with a background panel and seven text cells
 * for name, reason, three or four percentage figures and an add/remove-favourite label. Assigning
 * Code clears the row, stores the security and syncs the favourite label with the self-stock list.
 * UpdateData and UpateReason then fill the cells from a quote-field dictionary and from
 * SelfStockRecommendMng. Clicking the favourite cell adds or removes the stock from that list,
 * with a capacity check. IsSelect and IsMouseHover recolour the shared background, and selection
 * wins over hover.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Managers;
using Weldalio.Sdk.Tip;
using Weldalio.UI;
using Weldalio.UI.Controls;
using SelfStockHelper = Weldalio.Sdk.SelfStockExtention.SelfStockHelper;

namespace Weldalio.Widgets.Recommend
{
    class RecommendItem
    {
        /// <summary>
        /// The label shown when the stock is not in the self-stock list; StrDeleSelf is shown when
        /// it is.
        /// </summary>
        private static readonly string StrAddSelf = "加自选";
        private static readonly string StrDeleSelf = "删自选";
        Boolean _IsSelect = false;
        Boolean _IsMouseHover = false;
        DockPanel BackGroudPanel;
        TextBlock CodeName;
        ShowTipTextBlock Reason;
        TextBlock RisePercentage;
        TextBlock FiveDaysRisePercentage;
        TextBlock TwentyDaysRisePercentage;
        TextBlock NCZJRisePercentage;
        TextBlock FavoriteType;
        Boolean _isSelfStock = false;
        /// <summary>
        /// Starts as BadSecurity, so UpateReason does nothing until a real code has been assigned.
        /// </summary>
        protected Security _Code = Security.BadSecurity;
        public Boolean IsSelect
        {
            get { return _IsSelect; }
            set
            {
                if (_IsSelect != value)
                {
                    _IsSelect = value;
                    // Clearing the selection always goes back to Transparent, even if the mouse is
                    // still over the row.
                    BackGroudPanel.SetBackgroundKey(_IsSelect ? BrushKeys.T2 : BrushKeys.Transparent);
                }
            }
        }
        public Boolean IsMouseHover
        {
            get { return _IsMouseHover; }
            set
            {
                if (_IsMouseHover != value)
                {
                    _IsMouseHover = value;
                    // While selected, hover changes are recorded but the selection brush stays.
                    if (!_IsSelect)
                    {
                        BackGroudPanel.SetBackgroundKey(_IsMouseHover ? BrushKeys.T1 : BrushKeys.Transparent);
                    }
                }
            }
        }
        /// <summary>
        /// The second index given to AddChild runs from 0 to 6 across the cells.
        /// </summary>
        public RecommendItem(Grid grid, int RowCol)
        {
            BackGroudPanel = new DockPanel();
            CodeName = new TextBlock
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                Padding = new Thickness(12, 0, 0, 2),
                VerticalAlignment = VerticalAlignment.Center
            };
            Reason = new ShowTipTextBlock()
            {
                Padding = new Thickness(12, 0, 0, 2),
                VerticalAlignment = VerticalAlignment.Center,
            };
            RisePercentage = new TextBlock
            {
                Padding = new Thickness(0, 0, 12, 2),
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center
            };
            FiveDaysRisePercentage = new TextBlock
            {
                Padding = new Thickness(0, 0, 12, 2),
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center
            };
            TwentyDaysRisePercentage = new TextBlock()
            {
                Padding = new Thickness(0, 0, 12, 2),
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center
            };
            NCZJRisePercentage = new TextBlock()
            {
                Padding = new Thickness(0, 0, 12, 2),
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center
            };
            FavoriteType = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                Padding = new Thickness(0, 0, 0, 2),
                VerticalAlignment = VerticalAlignment.Center
            };
            CodeName.SetForegroundKey(BrushKeys.C1);
            CodeName.FontWeight = FontWeights.DemiBold;
            // The background is added first, so the text cells added after it are drawn on top of
            // it. It spans all seven cells so that hover and selection colour the whole row.
            grid.AddChild(BackGroudPanel, 0, RowCol);
            Grid.SetColumnSpan(BackGroudPanel, 7);
            grid.AddChild(CodeName, 0, RowCol);
            grid.AddChild(Reason, 1, RowCol);
            grid.AddChild(RisePercentage, 2, RowCol);
            grid.AddChild(FiveDaysRisePercentage, 3, RowCol);
            grid.AddChild(TwentyDaysRisePercentage, 4, RowCol);
            grid.AddChild(NCZJRisePercentage, 5, RowCol);
            grid.AddChild(FavoriteType, 6, RowCol);
            BindFavoriteButtonHandler();
        }
        /// <summary>
        /// Exports the visible text keyed by fixed column labels, and the name entry also carries
        /// the code. The favourite cell is not exported.
        /// </summary>
        public Dictionary<String, object> GetData()
        {
            Dictionary<String, object> item = new Dictionary<string, object>();
            item["股票名称"] = string.Format("{0}:{1}", CodeName.Text, Code);
            item["推荐原因"] = Reason.Text;
            item["今日涨幅"] = RisePercentage.Text;
            item["5日涨幅"] = FiveDaysRisePercentage.Text;
            item["20日涨幅"] = TwentyDaysRisePercentage.Text;
            item["年初至今"] = NCZJRisePercentage.Text;
            return item;
        }
        public string GetName()
        {
            return string.Format("{0}:{1}", CodeName.Text, Code);
        }
        /// <summary>
        /// A null dictionary is ignored. Fields missing from the dictionary leave their cells
        /// unchanged, so partial updates keep older values.
        /// </summary>
        public void UpdateData(Dictionary<Field, object> dic)
        {
            if (dic == null)
                return;
            if (dic.ContainsKey(QuoteFields.security_name))
            {
                CodeName.Text = dic[QuoteFields.security_name]?.ToString();
            }
            UpateField(dic, QuoteFields.rise_percentage, RisePercentage);
            UpateField(dic, QuoteFields.ZHANGDIFU_5D, FiveDaysRisePercentage);
            UpateField(dic, QuoteFields.ZHANGDIFU_20D, TwentyDaysRisePercentage);
            UpateField(dic, QuoteFields.NCZJ, NCZJRisePercentage);
        }
        /// <summary>
        /// Writes the formatted percentage and colours it by sign. For example, 2.5 becomes
        /// "+2.50%" with the rise brush.
        /// </summary>
        private void UpateField(Dictionary<Field, object> dic, QuoteField field, TextBlock text)
        {
            if (dic.ContainsKey(field))
            {
                var value = dic[field].ValueAsDouble();
                text.Text = GetPercentage(value);
                text.SetForegroundKey(GetKey(value));
            }
        }

        private void BindFavoriteButtonHandler()
        {
            FavoriteType.MouseEnter += (sender, e) =>
            {
                FavoriteType.SetForegroundKey(BrushKeys.T4);
            };
            FavoriteType.MouseLeave += (sender, e) =>
            {
                FavoriteType.SetForegroundKey(BrushKeys.C2);
            };
            FavoriteType.MouseDown += (sender, e) =>
            {
                // Toggles membership. Removal goes through NewProtocol.SelfStock directly, while
                // addition goes through SelfStockHelper.
                if (NewProtocol.SelfStock.Contains(Code))
                {
                    NewProtocol.SelfStock.Remove(Code);
                    isSelfStock = false;
                }
                else
                {
                    // When the list is already at its maximum, a tip appears above the cell and
                    // nothing is added, so the label stays unchanged.
                    if (NewProtocol.SelfStock.CurrentSecuities.Count >= NewProtocol.SelfStock.GetMaxCount)
                    {
                        TippBox.Show("Common.TipBox.NoMore", String.Empty, this.FavoriteType, PlacementMode.Top, 1);
                        return;
                    }
                    SelfStockHelper.AddSecurity(Code);
                    isSelfStock = true;
                }
            };
        }
        /// <summary>
        /// Write-only. It also rewrites the label when the text is still empty. For example, on the
        /// first Code assignment, false equals the default false, but the empty label still gets
        /// the add text.
        /// </summary>
        public Boolean isSelfStock
        {
            set
            {
                if(_isSelfStock != value || String.IsNullOrEmpty(FavoriteType.Text))
                {
                    _isSelfStock = value;
                    FavoriteType.Text = _isSelfStock ? StrDeleSelf : StrAddSelf;
                }
            }
        }
        /// <summary>
        /// NaN gives "--". Positive values get an explicit plus sign, for example 1.234 gives
        /// "+1.23%". Zero gives "0.00%" and -0.5 gives "-0.50%", since F2 rounds to two decimals.
        /// </summary>
        public String GetPercentage(Double p)
        {
            if (!Double.IsNaN(p))
            {
                return p > 0 ? "+" + p.ToString("F2") + "%" : p.ToString("F2") + "%";
            }
            else
            {
                return "--";
            }
        }
        /// <summary>
        /// Picks a brush key by sign. NaN and exactly zero count as unchanged, so a NaN cell shows
        /// "--" in the unchanged colour.
        /// </summary>
        public string GetKey(double value)
        {
            if (double.IsNaN(value) || value == 0)
                return BrushKeys.DataUnchanged;
            if (value > 0)
                return BrushKeys.DataRise;
            else
                return BrushKeys.DataFall;
        }
        public Security Code
        {
            get { return _Code; }
            set
            {
                // Reassigning the same security does nothing, so the cells are not cleared.
                if (_Code != value)
                {
                    // Clear runs before the new code is stored so stale name, reason and
                    // percentages from the previous stock never show against the new one. The
                    // year-to-date cell is cleared as well.
                    Clear();
                    _Code = value;
                    // Sets the favourite label for the new stock. Because of the empty-text rule
                    // in isSelfStock, this runs even when the flag value is unchanged.
                    isSelfStock = NewProtocol.SelfStock.Contains(_Code);
                }
            }
        }
        /// <summary>
        /// Null or bad codes are skipped, and the reason cell keeps whatever it held before.
        /// </summary>
        public void UpateReason()
        {
            if (!Security.IsNullOrBad(this._Code))
            {
                Reason.Text = SelfStockRecommendMng.Instance.GetReason(this._Code);
            }
        }
        /// <summary>
        /// Only the text is reset. Foreground brushes set by UpateField and the favourite label are
        /// left as they are.
        /// </summary>
        private void Clear()
        {
            CodeName.Text = string.Empty;
            Reason.Text = string.Empty;
            RisePercentage.Text = string.Empty;
            FiveDaysRisePercentage.Text = string.Empty;
            TwentyDaysRisePercentage.Text = string.Empty;
            NCZJRisePercentage.Text = string.Empty;
        }

    }
}
