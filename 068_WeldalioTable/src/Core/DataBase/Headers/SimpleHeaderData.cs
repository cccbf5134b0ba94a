using System.Windows;
using Weldalio.Table.Core.Rendering.Cell;

namespace Weldalio.Table.Core.DataBase.Headers
{
    // 메타 데이터 (SimpleHeaderData.cs)

    /// <summary>
    /// 단순 헤더 메타 데이터
    /// </summary>
    internal class SimpleHeaderMetaData : CellMetaData, IHeaderMetaData
    {
        /// <summary>
        /// 헤더 타입 (SimpleHeaderData로 고정)
        /// </summary>
        public new string HeaderType { get; set; } = "Simple";

        /// <summary>
        /// 헤더 렌더링 설정
        /// </summary>
        public object RenderConfig { get; set; }
    }

    // 렌더 설정 (SimpleHeaderData.cs)

    /// <summary>
    /// 단순 헤더 렌더 설정
    /// 기본 헤더입니다. 정렬 기능 없이 텍스트와 리사이즈 기능만 제공합니다.
    /// </summary>
    public class SimpleHeaderRenderConfig : HeaderRenderConfigBase
    {
        /// <summary>
        /// There is no sort direction here. This header only shows text and can be resized.
        /// </summary>
        public HeaderState State { get; set; }
        /// <summary>
        /// 리사이즈 가능 여부
        /// </summary>
        public bool IsResizable { get; set; } = true;
    }
}
