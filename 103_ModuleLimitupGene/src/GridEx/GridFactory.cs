/*
 * Turns a class marked with GridAttribute into a GridModel by reflecting over its public
 * properties, and supplies border helpers that let neighbouring cells share single edges.
 * GridFactory holds no state and serves only as the receiver for these extension methods.
 * GridForEx collects the marked properties as columns, sorts them by Order, then calls InitCol and
 * RenderHeader on the model. The model then calls GetBorderThickness for each cell, so only the
 * first column draws a left edge and only the first row draws a top edge.
 */
using Weldalio.UI.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Module.LimitupGene.GridEx.Design;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;


namespace Module.LimitupGene.GridEx
{
    public class GridFactory {
    }

    public static class GridExtension {

        public static IGridModel GridForEx<T>(this GridFactory factory)
            where T:class {
            GridModel<T> gm = new GridModel<T>();
            // Throws NotImplementedException when T lacks GridAttribute, so every column can rely
            // on a non-null GridAttribute afterwards.
            GridAttribute ga = (GridAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(GridAttribute));
            if (ga == null) {
                throw new NotImplementedException("当前类不含GridAttribute");
            }
            gm.ShowGridLines = ga.IsShowLines;
            // Zero, the unset default, leaves the Grid's own width unchanged.
            if(ga.Width!=0) {
                gm.Width = ga.Width;
            }
            foreach (var item in typeof(T).GetProperties()) {
                // Only public properties that carry GridColumnAttribute become columns.
                var cloumns = item.GetCustomAttributes(false).FirstOrDefault(it => it is GridColumnAttribute);
                if (cloumns == null)
                    continue;
                gm.Columns.Add(new GridColumn() {
                    ColumnAttribute = (GridColumnAttribute)cloumns,
                    Order = ((GridColumnAttribute)cloumns).Order,
                    PropertyName = item.Name,
                    GridAttribute = ga
                });
            }
            // Assigned before RenderHeader, which reads RowHeight from it.
            gm.GridAttribute = ga;
            // OrderBy is stable, so columns with equal Order keep the order GetProperties returned
            // them in.
            gm.Columns = gm.Columns.OrderBy(it =>it.Order ).ToList();
            gm.InitCol();
            gm.RenderHeader();
            return gm;
        }
       
        /// <summary>
        /// The border colour comes from the "Brush.Border" resource key rather than a fixed brush.
        /// </summary>
        public static Border CreatDefaultBorder(this GridFactory factory,int x, int y, int totalrow, int totalcol) {
            Border b = new Border() {
                BorderThickness = factory.GetBorderThickness(x, y, totalrow, totalcol)
            };
            b.SetBorderBrushKey("Brush.Border");
            return b;
        }
        public static Border CreatDefaultBorder(this GridFactory factory,UIElement child ,int x,int y, int totalrow, int totalcol) {
            var b = factory.CreatDefaultBorder( x,  y,  totalrow,  totalcol);
            b.Child = child;
            return b;
        }

        /// <summary>
        /// Only x and totalcol affect the result: there is a right edge of 1 except on the last
        /// column, e.g. with 4 columns x=0..2 give (0,0,1,0) and x=3 gives no border.
        /// </summary>
        public static Thickness GetBorderThinessWithoutOuter(this GridFactory factory, int x, int y, int totalrow, int totalcol) {
            int lt = 0, st = 0, top = 0, bot = 1;
            if (x == totalcol - 1) {
                bot = 0;
            }
            return new Thickness(top, lt, bot, st);
        }
        /// <summary>
        /// The sides and bottom are 1; the top is 1 only when y is at least totalrow.
        /// </summary>
        public static Thickness GetOuterBorderThickness(this GridFactory factory, int y, int totalrow) {
            int lt = 1, st = 1, left = 1, right = 1;
            if (y < totalrow) {
                lt = 0;
            }
            return new Thickness(left ,lt, right,st);
        }

        /// <summary>
        /// Thickness takes left, top, right, bottom, so right and bottom are always 1. Left is
        /// dropped for columns 1 to totalcol-1 and top for rows 1 to totalrow-1. For example, x=2,
        /// y=3, totalrow=5 gives (0,0,1,1), and x=0, y=0 gives (1,1,1,1).
        /// </summary>
        public static Thickness GetBorderThickness(this GridFactory factory, int x, int y, int totalrow, int totalcol) {
            int lt = 1, st = 1, right = 1, left = 1;
            if (x > 0 && x < totalcol) {
                right = 0;
            }
            if (y > 0 && y < totalrow) {
                lt = 0;
            }
            return new Thickness(right, lt, left, st);
        }

    }
}
