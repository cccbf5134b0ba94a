/*
 * Keeps a visual mode for each grid column and builds the rectangle data that headers and cells
 * draw from. Modes are set per field by the header menus, or for many fields through
 * CellShowOrHideHistogram, and GetAllVisualHeader lists them for peak requests. Cell data takes
 * its scale from the shared summary-row peak data, so a cell gets a value, minimum and maximum
 * only once peaks for its field have been loaded.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.LineUp;
using Weldalio.UI;

namespace Weldalio.Widgets.LineUp
{
    internal class HeaderVisualManager : IGridHeaderVisualManager, IGridCellVisualData
    {
        public IGridCellVisualData CellVisualData { get { return this; } }

        public ISecuritiesGridToHeader SecuritiesGridToHeader;
        private IGridSummaryRowData _gridSummaryRowData;

        /// <summary>
        /// Visual mode by field. Hiding stores Null rather than removing the entry, so a hidden
        /// field still appears in GetAllVisualHeader and still counts as enabled below.
        /// </summary>
        private Dictionary<Field, VisualMenuType> _visualConfig = new Dictionary<Field, VisualMenuType>();

        public HeaderVisualManager(IGridSummaryRowData gridSummaryRowData, ISecuritiesGridToHeader securitiesGridToHeader)
        {
            _gridSummaryRowData = gridSummaryRowData;
            this.SecuritiesGridToHeader = securitiesGridToHeader;
        }

        public List<uint> GetAllVisualHeader()
        {
            List<uint> result = new List<uint>();
            foreach (var item in _visualConfig)
            {
                result.Add(item.Key.FieldID);
            }
            return result;
        }

        /// <summary>
        /// Fields that were never configured read as Null.
        /// </summary>
        public VisualMenuType GetHeaderConfigByField(Field field)
        {
            if (!_visualConfig.ContainsKey(field))
            {
                return VisualMenuType.Null;
            }
            return _visualConfig[field];
        }

        public void SetHeaderConfigByField(Field field, VisualMenuType menuType)
        {
            _visualConfig[field] = menuType;
        }

        public void CellShowOrHideHistogram(Field field, bool IsVisible)
        {
            _visualConfig[field] = IsVisible ? VisualMenuType.Histogram : VisualMenuType.Null;
        }

        /// <summary>
        /// Returns null for fields without an entry in the header function table; bEnable is set
        /// only when the field has a stored mode.
        /// </summary>
        public IVisualData GetCodeVisualData(Field field)
        {
            GridHeaderFunction headerFunc;
            if (LineUpConfig.Instance.DicGridHeaderFunction.TryGetValue(field.FieldID,
                out headerFunc))
            {
                VisualMenuType visualType = VisualMenuType.Null;
                RanctangleVisualData ReturnData = new RanctangleVisualData()
                {
                    HorizontalLayout = HorizontalAlignment.Right,
                    VisualType = visualType,
                    SupportHistogramType = headerFunc.Histogram,
                    field = field
                };

                if (_visualConfig.TryGetValue(field, out visualType))
                {
                    ReturnData.bEnable = true;
                    ReturnData.VisualType = visualType;
                }

                return ReturnData;
            }

            return null;
        }


        /// <summary>
        /// Fill colour: the default data-value brush is drawn as Blue6, while the foreground keeps
        /// the brush passed in.
        /// </summary>
        public IVisualData GetVisualData(Security security, Field field, string brushKey, double value)
        {
            GridHeaderFunction headerFunc;
            if (!LineUpConfig.Instance.DicGridHeaderFunction.TryGetValue(field.FieldID, out headerFunc))
            {
                return null;
            }
            string foreBrushKey = brushKey;
            if (brushKey == BrushKeys.DataFieldValue)
            {
                brushKey = BrushKeys.Blue6;
            }
            VisualMenuType visualType = VisualMenuType.Null;
            RanctangleVisualData ReturnData = new RanctangleVisualData()
            {
                FillBrushKey = brushKey,
                ForeBrushKey = foreBrushKey,
                HorizontalLayout = HorizontalAlignment.Right,
                VisualType = visualType,
                SupportHistogramType = headerFunc.Histogram,
                field = field
            };
            if (_visualConfig.TryGetValue(field, out visualType))
            {
                ReturnData.bEnable = true;
                ReturnData.VisualType = visualType;

                // For the latest price shown as columns, the bar is drawn from the rise
                // percentage: both the value and the peak lookup switch to that field.
                if (Weldalio.Core.QuoteFields.latest.Equals(field)
                    && (ReturnData.VisualType == VisualMenuType.Column))
                {
                    field = Weldalio.Core.QuoteFields.rise_percentage;
                    value = SecuritiesGridToHeader.GetCellValue(security, field);
                }

                ChartList referencePointData;
                // Without peak data, Value, MaxValue and MinValue are left unset.
                if (_gridSummaryRowData.TryGetPeakData(field.FieldID, out referencePointData))
                {
                    ReturnData.Value = value;

                    ReturnData.MaxValue = (double)referencePointData.MaxValue.Value;
                    ReturnData.MinValue = (double)referencePointData.MinValue.Value;
                }

                // Negative values grow to the left: for example -2.5 gives Left, while 0 or 3.1
                // gives Right.
                ReturnData.HorizontalLayout = value >= 0 ? HorizontalAlignment.Right : HorizontalAlignment.Left;
            }
            

            return ReturnData;
        }
    }
}
