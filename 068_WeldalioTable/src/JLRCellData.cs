/*
 * Shows the net inflow field, whose converted text is expected in the form "amount|iconIndex".
 * ResetCellData turns the amount into a short number string, maps the index to an icon drawing key
 * and builds a SourceInfo with a page URL. CreateCellMetaData draws that icon right aligned at 15
 * by 15. HitTest records the rectangle of the hit sub-render in SourceInfo for the caller. Text
 * that does not split into exactly two parts is shown as it is and clears SourceInfo, so the cell
 * then draws no icon and reports no hit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.DataModel.Business;

using Weldalio.Table;
using Weldalio.Table.BaseModel;
using Weldalio.Table.Core.Rendering.Cell;
using Weldalio.Table.Core.Rendering.Engine;
using Weldalio.UI;
using Weldalio.Util;
using static Weldalio.UI.Theme;

using System.Windows;

namespace Weldalio.Table
{
    /// <summary>
    /// 净流入
    /// </summary>
    public class JLRCellData : CellDataBase
    {
        /// <summary>
        /// Maps the icon index from the second part of the text to a drawing resource key; an index
        /// missing from this table adds no icon, although the amount is still shown.
        /// </summary>
        static Dictionary<string, string> _dictionaryJRLImgIndexToKey = new Dictionary<string, string>
        {
             {"1", "DrawingGroup.JLR1.New"},
             {"2", "DrawingGroup.JLR2.New"},
              {"3", "DrawingGroup.JLR3.New"},
              {"4", "DrawingGroup.JLR4.New"},
              {"5", "DrawingGroup.JLRYu.New"},
              {"6", "DrawingGroup.JLRKuai.New"}
        };

        /// <summary>
        /// Non-null only after a reset with two-part text; HitTest needs it to report a hit.
        /// </summary>
        public SourceInfo SourceInfo { get; set; }

        public JLRCellData(Security security, Field field, IDictionary<Field, object> fieldsData, IDDtos def, CellDataStyle cellDataStyle, ICellDataHandler cellDataHandler)
        {
            this.CellDataHandler = cellDataHandler;
            this.Security = security;
            this.FontSize = cellDataStyle.FontSize;
            this.Field = field;
            this.ResetCellData(field, fieldsData, def);
        }

        internal override CellMetaData CreateCellMetaData()
        {
            // With no icon key the metadata is returned bare, with no icon size or alignment set.
            var md = new Weldalio.Table.Core.Rendering.Cell.IconTextCellMetaData();
            if (this.ImageKey.Count > 0)
            {
                AppendAttribute(md);

            }
            return md;
        }
        private void AppendAttribute(Weldalio.Table.Core.Rendering.Cell.IconTextCellMetaData metaData)
        {
            metaData.IconHeight = 15;
            metaData.IconWidth = 15;

            metaData.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            // Only the first key is drawn, and ResetCellData adds at most one.
            metaData.IconKey = this.ImageKey.FirstOrDefault();
        }

        public override void ResetCellData(Field field, IDictionary<Field, object> fieldsData, IDDtos def)
        {
            ResetMetaData();
            var oldText = this.ShowText;
            var oldForegroundKey = this.ForegroundKey;
            var text = GetConvertedText(Security, field, fieldsData, def);
            this.ForegroundKey = GetConvertedColor(Security, field, fieldsData, def);



            // Clearing first stops an icon from an earlier reset from showing when the new text
            // has none.
            this.ImageKey.Clear();
            // For example "-56000|3" splits into the amount "-56000" and the index "3".
            string[] textArray = text.Split('|');
            //图片+数值
            if (textArray.Length == 2)
            {
                double valueThenYuan = Convert.ToDouble(textArray[0]);
                // For any language other than the two Chinese ones, the whole amount goes through
                // GetQFWNumber with 0 as its second argument.
                if (Languages.CurrentLanguageID != "zh_cn" && Languages.CurrentLanguageID != "zh_tw")
                {
                    this.ShowText = TableServiceProvider.Instance.TextConvert.GetQFWNumber(valueThenYuan, 0);
                }
                else
                {
                    // Example: 250000000 gives absValue 2.5, which shows as "2.50" plus the GetYi
                    // suffix. Exactly 100000000 gives 1, which is not above 1, so it falls through
                    // to the ten-thousand branch.
                    var absValue = Math.Abs(valueThenYuan / 100000000d);
                    // The sign comes from the raw value and is put in front of the absolute
                    // figure, so zero shows with no sign.
                    string signText = valueThenYuan >= 0 ? string.Empty : "-";
                    if (absValue > 1)
                    {
                        this.ShowText = signText + absValue.ToString("F2") + TableServiceProvider.Instance.TextConvert.GetYi();
                    }
                    else
                    {
                        absValue = Math.Abs(valueThenYuan / 10000d);
                        // Amounts above ten thousand are shown in units of ten thousand with no
                        // decimals, for example -56000 gives "-6" plus the ten-thousand suffix.
                        // Smaller amounts show in yuan as they are, with no suffix.
                        string newTextWan = absValue > 1 ? signText + absValue.ToString("F0") + TableServiceProvider.Instance.TextConvert.GetWan() : signText + Math.Abs(valueThenYuan).ToString();
                        this.ShowText = newTextWan;
                    }
                }


                string iconKey;
                if (_dictionaryJRLImgIndexToKey.TryGetValue(textArray[1], out iconKey))
                {
                    this.ImageKey.Add(iconKey);
                }
                 

                // A new SourceInfo is built on each reset, so the URL reflects the web theme in
                // effect at that reset.
                this.SourceInfo = new SourceInfo()
                {
                    security = this.Security,
                    Url = GetSourceUrl(this.Security)
                };
            }
            else if(text.Equals( "--"))
            {
                this.ShowText = "--";
                // Clearing SourceInfo makes HitTest return None for this cell.
                this.SourceInfo = null;
            }
            else
            {
                this.ShowText = text;
                this.SourceInfo = null;
            }
        }

        public override HitTestResult HitTest(System.Windows.Point position)
        {
            // Uses the sub-renders from the last render; the first one whose rectangle contains
            // the point counts as the hit. With no sub-renders, no match or no SourceInfo, the
            // result is None.
            var subResults = this._cellMetaData.RenderResult.GetSubRenders();
            CellRenderResult hitItem = subResults?.FirstOrDefault(it => it.DirtyRect.Contains(position));
            var hitRect = hitItem?.DirtyRect;

            if (this.SourceInfo != null && hitRect != null && hitRect.HasValue)
            {
                // The hit rectangle is stored in SourceInfo, where the caller can read it together
                // with the URL.
                this.SourceInfo.DrawRect = hitRect.Value;
                return HitTestResult.InCell;
            }
            return HitTestResult.None;
        }


        #region private methods

        private string GetSourceUrl(Security security)
        {
            // The URL carries the security code, a market id and the web theme name. Hong Kong
            // markets use a different index path and a fixed market id instead of ParentOldId.
            string theme = TableServiceProvider.Instance.ColorKeyConvert.GetWebTheme();
            string marketId = security.Market.ParentOldId.ToString();

            if (security.Market.IsOneOf(Markets.HongkongStock, Markets.HongkongStockG))
            {
                marketId = "176";
                return string.Format("http://stockinsight.example/trace/stock/index/indexid/625490/code/{0}/market/{1}/skinname/{2}/",
                                     security.Code.ToString(), marketId, theme);
            }

            return string.Format("http://stockinsight.example/trace/stock/index/indexid/723604/code/{0}/market/{1}/skinname/{2}/",
                                 security.Code.ToString(), marketId, theme);

        }
        #endregion
    }

    /// <summary>
    /// Plain holder handed from the cell to whoever handles the hit: the security, the page URL and
    /// the rectangle of the last hit.
    /// </summary>
    public class SourceInfo
    {
        public Security security;
        public string Url;
        public Rect DrawRect;
    }
}
