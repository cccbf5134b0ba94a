using System.Windows;
using Weldalio.Table.Core.Table.Sorting;

namespace Weldalio.Table.Core.DataBase.Headers
{
    /// <summary>
    /// 정렬 가능한 헤더 렌더 설정
    /// 정렬 버튼과 정렬 방향 표시가 있는 헤더입니다.
    /// </summary>
    public class SortableHeaderRenderConfig : HeaderRenderConfigBase
    {
        public HeaderState State { get; set; }
        /// <summary>
        /// This is the direction the header's sort indicator displays.
        /// </summary>
        public SortDirection SortDirection { get; set; }

        public string Text { get; set; } = string.Empty;
        public HeaderStyleInfo Style { get; set; } = new();
        public bool IsResizable { get; set; } = true;
    }
}
