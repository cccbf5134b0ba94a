/*
 * Chooses and builds a header object for each column and defines the style and render-config types
 * headers use. CreateHeaderDataArray maps each column in order through CreateHeaderData.
 * DetermineHeaderType checks visible header icons first, then a disabled IsSortable, and otherwise
 * returns Sortable. The render configs carry text, style, state, sort direction and icon layout
 * values.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Weldalio.Table.Core.Rendering.Cell;
using Weldalio.Table.Core.Table.Sorting;
using Weldalio.Table.Core.ViewModels;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Weldalio.Table.Core.DataBase.Headers
{
    /// <summary>
    /// 헤더 스타일 정보
    /// </summary>
    public class HeaderStyleInfo
    {
        public double FontSize { get; set; } = 12;
        /// <summary>
        /// Headers are bold by default.
        /// </summary>
        public bool IsBold { get; set; } = true;
    }

    /// <summary>
    /// 헤더 데이터 팩토리
    /// ColumnViewModel의 설정만으로 HeaderData를 자동 생성합니다.
    /// </summary>
    public static class HeaderDataFactory
    {
        /// <summary>
        /// ColumnViewModel로부터 HeaderData를 생성합니다.
        /// 컬럼 특성에 따라 적절한 타입으로 자동 변환됩니다.
        /// </summary>
        public static HeaderDataBase CreateHeaderData(
            ColumnViewModel columnViewModel,
            TableViewModel tableViewModel = null)
        {
            if (columnViewModel == null)
                throw new ArgumentNullException(nameof(columnViewModel));

            var headerType = DetermineHeaderType(columnViewModel);

            // Advanced builds the same sortable header as Sortable, and unknown values fall back
            // to a simple header.
            return headerType switch
            {
                HeaderType.WithIcons => new IconHeaderData(columnViewModel, tableViewModel),
                HeaderType.Simple => new SimpleHeaderData(columnViewModel, tableViewModel),
                HeaderType.Sortable => new SortableHeaderData(columnViewModel, tableViewModel),
                HeaderType.Advanced => new SortableHeaderData(columnViewModel, tableViewModel),
                _ => new SimpleHeaderData(columnViewModel, tableViewModel)
            };
        }

        /// <summary>
        /// 컬럼 설정을 기반으로 적절한 헤더 타입을 결정합니다.
        /// </summary>
        private static HeaderType DetermineHeaderType(ColumnViewModel column)
        {
            // 아이콘이 설정되어 있는 경우
            if (column.HeaderIcons?.Any(i => i.IsVisible) == true)
                return HeaderType.WithIcons;

            // 정렬 불가능한 경우
            if (column.IsSortable == false)
                return HeaderType.Simple;

            // 기본적으로 정렬 가능한 헤더
            return HeaderType.Sortable;
        }

        /// <summary>
        /// 컬럼 배열로부터 헤더 데이터 배열을 생성합니다.
        /// </summary>
        public static HeaderDataBase[] CreateHeaderDataArray(
            ColumnViewModel[] columns,
            TableViewModel tableViewModel = null)
        {
            // A null element inside columns is caught by CreateHeaderData, which throws
            // ArgumentNullException.
            if (columns == null)
                throw new ArgumentNullException(nameof(columns));

            var headerDataArray = new HeaderDataBase[columns.Length];
            for (int i = 0; i < columns.Length; i++)
            {
                headerDataArray[i] = CreateHeaderData(columns[i], tableViewModel);
            }

            return headerDataArray;
        }

    }

    /// <summary>
    /// 헤더 렌더링 설정 베이스
    /// </summary>
    public abstract class HeaderRenderConfigBase
    {
        /// <summary>
        /// The defaults keep Text and Style non-null when they are never set.
        /// </summary>
        public string Text { get; set; } = string.Empty;
        public HeaderStyleInfo Style { get; set; } = new();
    }

    // 아이콘 헤더
    public class IconHeaderRenderConfig : HeaderRenderConfigBase
    {
        public HeaderState State { get; set; }
        /// <summary>
        /// These Text and Style declarations hide the base class ones, so code holding this object
        /// as HeaderRenderConfigBase reads and writes separate properties.
        /// </summary>
        public string Text { get; set; } = string.Empty;
        public HeaderStyleInfo Style { get; set; } = new();
        public bool IsResizable { get; set; } = true;
        public bool IsSortable { get; set; } = true;
        public SortDirection SortDirection { get; set; }
        /// <summary>
        /// Starts as an empty list, never null.
        /// </summary>
        public List<IconMetaInfo> Icons { get; set; } = new();
        /// <summary>
        /// By default icons sit on the right with a spacing of 4.
        /// </summary>
        public HorizontalAlignment IconAlignment { get; set; } = HorizontalAlignment.Right;
        public double IconSpacing { get; set; } = 4;
    }
    public class IconMetaInfo
    {
        public string IconId { get; set; } = string.Empty;
        public string IconKey { get; set; } = string.Empty;
        /// <summary>
        /// Icons default to 16 by 16, drawn with the BrushKeys.T1 brush key.
        /// </summary>
        public double Width { get; set; } = 16;
        public double Height { get; set; } = 16;
        public string BrushKey { get; set; } = BrushKeys.T1;
        /// <summary>
        /// The command and its parameter are optional and may stay null.
        /// </summary>
        public System.Windows.Input.ICommand? Command { get; set; }
        public object? CommandParameter { get; set; }
    }
    /// <summary>
    /// Pairs a header icon configuration with its rectangle; Icon has no initializer, so it is null
    /// until assigned.
    /// </summary>
    internal class IconBoundInfo
    {
        public HeaderIconConfiguration Icon { get; set; }
        public Rect Bounds { get; set; }
    }
}
