/*
 * Holds the display state of one grid cell (its text, source number, format, style flags and
 * layout rectangles) for the column Field and row Security given at construction. Brush keys are
 * resolved into theme brushes on each read, so changing a key takes effect on the next read
 * without further calls. The foreground getter swaps in a lighter key while the text is disabled.
 */
using System;
using System.Windows;
using System.Windows.Media;

using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.UI;

namespace Weldalio.DataVisualization
{
    public class CellDataModel : IPaintGridCellModel
    {
        /// <summary>
        /// 是否禁用文本，如果禁用，颜色固定为GRAY
        /// </summary>
        public bool IsTextDisabled { get; set; }

        /// <summary>
        /// 字体颜色（前景色）的KEY
        /// </summary>
        public string ForegroundBrushKey { get; set; }

        /// <summary>
        /// The foreground brush is derived from the key on every read. When IsTextDisabled is set,
        /// DataRise or Red6 become Red5, DataFall or Green6 become Green5, and a null or empty key,
        /// C2 or Gray8 become Gray6. Any other key is kept. For example, a disabled cell keyed Red6
        /// reads Theme.Brushes[Red5].
        /// </summary>
        public Brush ForegroundBrush
        {
            get
            {
                var fontKey = ForegroundBrushKey;
                if (IsTextDisabled)
                {
                    // 如果禁用，那么字体颜色一律设置成灰色
                    if (ForegroundBrushKey == BrushKeys.DataRise || ForegroundBrushKey == BrushKeys.Red6)
                    {
                        fontKey = BrushKeys.Red5;
                    }
                    else if (ForegroundBrushKey == BrushKeys.DataFall || ForegroundBrushKey == BrushKeys.Green6)
                    {
                        fontKey = BrushKeys.Green5;
                    }
                    else if (string.IsNullOrEmpty(ForegroundBrushKey) || ForegroundBrushKey == BrushKeys.C2 || ForegroundBrushKey == BrushKeys.Gray8)
                    {
                        fontKey = BrushKeys.Gray6;
                    }
                }
                // An empty key only reaches this point when the text is enabled, because the
                // disabled branch has already turned it into Gray6. It then falls back to C2.
                if (string.IsNullOrEmpty(fontKey))
                {
                    return Theme.Brushes[BrushKeys.C2];
                }
                return Theme.Brushes[fontKey];
            }
        }

        /// <summary>
        /// 字体背景色的KEY
        /// </summary>
        public string BackgroundBrushKey { get; set; }

        public Brush BackgroundBrush
        {
            get
            {
                // An unset background key yields null instead of a theme lookup.
                if (string.IsNullOrEmpty(BackgroundBrushKey))
                {
                    return null;
                }
                return Theme.Brushes[BackgroundBrushKey];
            }
        }

        /// <summary>
        /// 是否下划线
        /// </summary>
        public bool IsUnderLine { get; set; }

        /// <summary>
        /// 是否加粗
        /// </summary>
        public bool IsBold { get; set; }

        /// <summary>
        /// 列字段的ID
        /// </summary>
        public Field Field { get; private set; }

        /// <summary>
        /// 行字段的ID
        /// </summary>
        public Security Security { get; private set; }

        /// <summary>
        /// Both rectangles start empty at the origin and are only changed by outside assignment.
        /// </summary>
        public Rect CurrentCellRect { get; set; } = new Rect(0, 0, 0, 0);

        public Rect SecurityNameRect { get; set; } = new Rect(0, 0, 0, 0);

        /// <summary>
        /// 是否是主力合约
        /// </summary>
        public bool IsShowMainContractBorder { get; set; }

        public CellDataModel(Field field, Security security = null)
        {
            Field = field;
            // A missing security is replaced by Security.BadSecurity, and the setter is private,
            // so Security is never null after construction.
            Security = security ?? Security.BadSecurity;
        }

        /// <summary>
        /// 展示的文本
        /// </summary>
        public string DisplayText { get; set; } = string.Empty;

        /// <summary>
        /// 展示文本的来源数据
        /// </summary>
        public double SourceData { get; set; } = Double.NaN;

        /// <summary>
        /// 数据展示格式
        /// </summary>
        public CellValueFormat CellFormat { get; set; }
    }
}
