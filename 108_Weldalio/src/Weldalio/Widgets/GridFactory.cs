/*
 * Builds GridModel instances from attributes on a row type, and computes per-cell border thickness
 * so that neighbouring cells share single lines. GridForEx reads GridAttribute from the type and
 * GridColumnAttribute from each public property. It sorts the resulting columns by Order and
 * renders the header; data rows arrive later through the model's DataSource. The border helpers
 * are extension methods on an otherwise empty GridFactory, which GridModel also calls directly for
 * header and data cells.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.UI.Data;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 创建表格ui，依赖属性的
    /// </summary>
    public class GridFactory
    {
    }
    public static class GridExtension
    {
        /// <summary>
        /// Precondition: T carries GridAttribute and every public property carries
        /// GridColumnAttribute, since gca.Order is read without a null check. OrderBy is stable, so
        /// columns with equal Order keep the order reflection returned them in.
        /// </summary>
        public static IGridModel GridForEx<T>(this GridFactory factory) where T : class
        {
            GridModel<T> grid = new GridModel<T>();
            GridAttribute gridattr = (GridAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(GridAttribute));
            // Without the class attribute nothing can be configured, so creation stops with an
            // exception.
            if (gridattr == null)
                throw new NotImplementedException("当前类不含" + nameof(GridAttribute));
            grid.ShowGridLines = gridattr.IsShowLines;
            // A zero Width leaves the Grid width at its default.
            if (gridattr.Width != 0)
                grid.Width = gridattr.Width;
            foreach (var item in typeof(T).GetProperties())
            {
                var gca = (GridColumnAttribute)item.GetCustomAttributes(false).FirstOrDefault((it) => it is GridColumnAttribute);
                grid.Columns.Add(new GridColumn()
                {
                    ColumnAttribute = gca,
                    Order = gca.Order,
                    PropertyName = item.Name,
                    GridAttribute = gridattr,
                });
            }
            // Must be assigned before RenderHeader, which reads GridAttribute.RowHeight.
            grid.GridAttribute = gridattr;
            grid.Columns = grid.Columns.OrderBy((it) => it.Order).ToList();
            grid.InitCol();
            grid.RenderHeader();
            return grid;
        }
        /// <summary>
        /// 每个单元格添加Border
        /// </summary>
        /// <param name="factory"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="totalrow"></param>
        /// <param name="totalcol"></param>
        /// <returns></returns>
        public static Border CreatDefaultBorder(this GridFactory factory, int x, int y, int totalrow, int totalcol)
        {
            // The brush comes from theme key L1, the same key GridModel uses for its own cells.
            Border border = new Border()
            {
                BorderThickness = GetBorderThickness(factory, x, y, totalrow, totalcol)
            };
            border.SetBorderBrushKey(BrushKeys.L1);
            return border;
        }
        /// <summary>
        /// 每个单元格添加Border和child
        /// </summary>
        /// <param name="factory"></param>
        /// <param name="child"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="totalrow"></param>
        /// <param name="totalcol"></param>
        /// <returns></returns>
        public static Border CreatDefaultBorder(this GridFactory factory, UIElement child, int x, int y, int totalrow, int totalcol)
        {
            // Delegates to the thickness-only overload, then attaches the child.
            Border border = factory.CreatDefaultBorder(x, y, totalrow, totalcol);
            border.Child = child;
            return border;
        }
        /// <summary>
        /// 去掉外边框的margin,右上边框处理
        /// </summary>
        /// <param name="factory"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="totalrow"></param>
        /// <param name="totalcol"></param>
        /// <returns></returns>
        public static Thickness GetBorderThinessWithoutOuter(this GridFactory factory, int x, int y, int totalrow, int totalcol)
        {
            int top = 0;
            int left = 0;
            // Only a right edge is drawn, and not for the last column: with totalcol 3, x 0 and 1
            // get 1 and x 2 gets 0.
            int right = x == totalcol - 1 ? 0 : 1;
            int bottom = 0;
            return new Thickness(left, top, right, bottom);
        }
        /// <summary>
        /// 只是输出外边框
        /// </summary>
        /// <param name="factory"></param>
        /// <param name="y"></param>
        /// <param name="totalrow"></param>
        /// <returns></returns>
        public static Thickness GetOuterBorderThickness(this GridFactory factory, int y, int totalrow)
        {
            int top = 1;
            int left = 1;
            int right = 1;
            int bottom = 1;
            // Top is dropped for any y below totalrow so stacked rows share one line; y 2 of
            // totalrow 3 gives (1,0,1,1), y 3 gives all 1s.
            if (y < totalrow)
                top = 0;
            return new Thickness(left, top, right, bottom);
        }
        /// <summary>
        /// Every cell draws right and bottom edges, while left and top are drawn only in the first
        /// column or row, so interior lines are not doubled. Example: x=2, y=0, totalcol=3 gives
        /// left 0, top 1, right 1, bottom 1. An x at or beyond totalcol keeps left at 1.
        /// </summary>
        public static Thickness GetBorderThickness(this GridFactory factory, int x, int y, int totalrow, int totalcol)
        {
            int top = 1;
            int bottom = 1;
            int left = 1;
            int right = 1;
            if (x > 0 && x < totalcol)
                left = 0;
            if (y > 0 && y < totalrow)
                top = 0;
            return new Thickness(left, top, right, bottom);
        }
    }
}
