using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Core;
using Weldalio.Table.BaseModel;
using Weldalio.Table.Core.Rendering.Cell;
using Weldalio.Table.Core.Rendering.Engine;
using Weldalio.Table.Core.Rendering.Engine.Cell;
using Weldalio.UI;

namespace Weldalio.Table
{
    /// <summary>
    /// The security name column's cell: the name, in the column's colour rule or else the self-stock
    /// or plain name brush, with the alert bell on its right while the table's alert service watches
    /// the security (enabled or disabled bell by its state); a click on the bell opens the alert window.
    /// </summary>
    public class SecurityNameCellData : CellDataBase
    {
        /// <summary>The bell's drawing for each alert state (the drawings the older name cell drew).</summary>
        private static readonly Dictionary<ImageType, string> BellKeys = new Dictionary<ImageType, string>
        {
            { ImageType.Able, "DrawingGroup.AlertAble" },
            { ImageType.Flashing, "DrawingGroup.AlertAble" },
            { ImageType.DisAble, "DrawingGroup.AlertDisAble" },
        };

        private ImageType _bellType = ImageType.None;

        private readonly bool _showBell = true;

        /// <summary>
        /// The alert bell's state; a new state changes the bell drawn beside the name.
        /// </summary>
        public ImageType BellType
        {
            get => _bellType;
            set
            {
                _bellType = value;
                ImageKey.Clear();
                if (BellKeys.TryGetValue(value, out var bellKey))
                {
                    ImageKey.Add(bellKey);
                }
                ResetMetaData();
            }
        }

        public SecurityNameCellData(Security security, Field field, IDictionary<Field, object> fieldsData, IDDtos def, CellDataStyle cellDataStyle, ICellDataHandler cellDataHandler)
        {
            CellDataHandler = cellDataHandler;
            Security = security;
            FontSize = cellDataStyle.FontSize;
            _showBell = cellDataStyle.ShowBell;
            Field = field;
            ResetCellData(field, fieldsData, def);
        }

        internal override CellMetaData CreateCellMetaData()
        {
            var metaData = new IconTextCellMetaData
            {
                Value = ShowText,
                HorizontalAlignment = HorizontalAlignment.Left,
                IconWidth = 12,
                IconHeight = 14,
                IconKey = ImageKey.FirstOrDefault(),
            };
            if (!string.IsNullOrEmpty(ForegroundKey))
            {
                metaData.AddAttribute(CellProperties.ForegroundKey, ForegroundKey);
            }
            if (FontSize > 0)
            {
                metaData.AddAttribute(CellProperties.FontSize, FontSize);
            }
            return metaData;
        }

        public override void ResetCellData(Field field, IDictionary<Field, object> fieldsData, IDDtos def)
        {
            base.ResetCellData(field, fieldsData, def);
            if (string.IsNullOrEmpty(ForegroundKey))
            {
                ForegroundKey = TableServiceProvider.Instance.SelfStockService?.IsSelfStock(Security) == true
                    ? BrushKeys.SelfSecurityName
                    : BrushKeys.SecurityName;
            }
            var warnService = TableServiceProvider.Instance.StockWarnService;
            BellType = _showBell && warnService != null && warnService.Contains(Security) ? warnService.GetBellType(Security) : ImageType.None;
        }

        /// <summary>
        /// The bell is the cell's detail part; the name is the cell itself.
        /// </summary>
        public override HitTestResult HitTest(Point position)
        {
            var hit = _cellMetaData?.RenderResult?.GetSubRenders()?.FirstOrDefault(it => it != null && it.DirtyRect.Contains(position));
            if (hit is IconRenderResult)
                return HitTestResult.InCellDetail1;
            return hit != null ? HitTestResult.InCell : HitTestResult.None;
        }

        /// <summary>The whole cell as last laid out (empty before the first render).</summary>
        public Rect FullRect => _cellMetaData?.RenderResult?.DirtyRect ?? Rect.Empty;

        /// <summary>The drawn name text's part of the cell, where the chart tip is asked for.</summary>
        public Rect TextRect => _cellMetaData?.RenderResult?.GetSubRenders()?.FirstOrDefault(it => it?.CellRenderName == CellRenderers.Text)?.DirtyRect ?? Rect.Empty;

        /// <summary>The sticky-note marker's part: this cell draws the bell and no note marker, so it is empty.</summary>
        public Rect MarkerRect => Rect.Empty;

        /// <summary>
        /// A press on the bell opens the alert window for the selected security; true when it did.
        /// </summary>
        public bool MouseDownTest(Point point, Security selectSecurity)
        {
            if (HitTest(point) != HitTestResult.InCellDetail1 || TableServiceProvider.Instance.StockWarnService == null)
                return false;
            TableServiceProvider.Instance.StockWarnService.OpenStockWarnWindow(Security.IsNullOrBad(selectSecurity) ? Security : selectSecurity, false);
            return true;
        }
    }
}
