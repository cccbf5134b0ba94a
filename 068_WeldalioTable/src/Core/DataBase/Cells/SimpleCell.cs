/*
 * Builds the rendering metadata for a plain text cell, taking type, value, tag, alignment, font
 * size, margin and default foreground from the column, and letting the cell's style info override
 * the background or, failing that, the foreground.
 */
using Weldalio.Table.Core.DataBase.Cells;
using Weldalio.Table.Core.Rendering.Cell;
using Weldalio.Table.Core.Rendering.Engine;
using Weldalio.Table.Core.Rendering.Engine.Cell;
using Weldalio.Table.Core.ViewModels;
using Weldalio.Table.Core.ViewModels.Data;

namespace Weldalio.Table.Core.DataBase.Cells
{
	public class SimpleCellData : CellDataBase
	{
		public SimpleCellData(CellData cellData, ColumnViewModel column, TableViewModel tableViewModel = null) : base(cellData, column, tableViewModel)
		{
		}

		protected override ICellMetaData CreateMetaData()
		{
			var metaData = new SimpleCellMetaData
			{
				CellType = GetCellType(),
				Value = GetRenderValue(),
				Tag = $"Cell_{Column.ColumnId}",
				HorizontalAlignment = ConvertTextAlignment(Column.TextAlignment)
			};

			var foregroundKey = Column.CellForegroundBrushKey;
			metaData.AddAttribute(CellProperties.FontSize, Column.CellFontSize);
			metaData.AddAttribute(CellProperties.Margin, Column.CellTextMargin);

			var styleInfo = GetStyleInfo();
			if (styleInfo != null)
			{
				// A style background key takes priority: when both keys are set, the style's
				// foreground is ignored and the column's foreground stays.
				if (!string.IsNullOrEmpty(styleInfo.BackgroundBrushKey))
				{
					metaData.AddAttribute(CellProperties.BackgroundKey, styleInfo.BackgroundBrushKey);
				}
				else if (!string.IsNullOrEmpty(styleInfo.ForegroundBrushKey))
				{
					foregroundKey = styleInfo.ForegroundBrushKey;
				}
			}

			// Added on every path, so the metadata always carries a foreground key.
			metaData.AddAttribute(CellProperties.ForegroundKey, foregroundKey);
			return metaData;
		}

		protected override string GetCellType()
		{
			return CellRenderers.Text;
		}
	}

	internal class SimpleCellMetaData : CellMetaData
	{
		public SimpleCellMetaData()
		{
			CellType = CellRenderers.Text;
		}
	}
}
