using System.Windows;
using System.Windows.Media;

namespace Weldalio.Table.Core.DataBase.Cells
{
    /// <summary>
    /// Cell 스타일 정보
    /// </summary>
    public class CellStyleInfo
    {
        /// <summary>
        /// 배경 Brush Key
        /// </summary>
        public string? BackgroundBrushKey { get; set; }

        /// <summary>
        /// 전경 Brush Key
        /// </summary>
        public string ForegroundBrushKey { get; set; } = "T1";

        /// <summary>
        /// 폰트 크기
        /// </summary>
        public double FontSize { get; set; } = 12;

        /// <summary>
        /// 텍스트 정렬
        /// </summary>
        public TextAlignment TextAlignment { get; set; } = TextAlignment.Left;

        /// <summary>
        /// 폰트 굵기
        /// </summary>
        public bool IsBold { get; set; } = false;

        /// <summary>
        /// 여백
        /// </summary>
        public Thickness Margin { get; set; } = new Thickness(4, 0, 4, 0);
    }
}
