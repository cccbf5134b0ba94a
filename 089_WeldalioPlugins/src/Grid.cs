/*
 * Extension methods on the empty GridFactory build a GridModel from attributes on a class and
 * compute cell border thicknesses. GridForEx reads GridAttribute from T and GridColumnAttribute
 * from its properties, then orders the columns and renders the header. GetBorderThickness gives
 * every cell right and bottom lines, and adds a left line only for column 0 and a top line only
 * for row 0. Neighbouring cells therefore share a single line.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;


namespace Weldalio.Plugins
{    
    /// <summary>
    /// Has no members; an instance serves only as the receiver for the extension methods below.
    /// </summary>
    public class GridFactory
    {
    }
    public static class GridExtension
    {
        /// <summary>
        /// Builds a grid model from the attributes on T. Every public property of T that carries
        /// GridColumnAttribute becomes a column; a property without it is skipped.
        /// </summary>
        public static IGridModel GridForEx<T>(this GridFactory factory)
           where T : class
        {
            var gridModel = new GridModel<T>();
            var globalAttr = Attribute.GetCustomAttribute(typeof(T), typeof(GridAttribute)) as GridAttribute;

            if (globalAttr == null)
            {
                throw new NotImplementedException("当前类不含GridAttribute");
            }
            gridModel.ShowGridLines = globalAttr.IsShowLines;
            // A Width of 0, the attribute default, leaves the model's own width untouched.
            if (globalAttr.Width != 0)
            {
                gridModel.Width = globalAttr.Width;
            }
            foreach (var propertyInfo in typeof(T).GetProperties())
            {
                //获取 ColumnAttribute (列特性)
                var columnAttribute = propertyInfo.GetCustomAttributes(false).FirstOrDefault(it => it is GridColumnAttribute) as GridColumnAttribute;
                if (columnAttribute == null)
                    continue;

                //对于属性和Column特性一一对应
                gridModel.Columns.Add(
                  new GridColumn()
                  {
                      ColumnAttribute = columnAttribute,
                      Order = columnAttribute.Order,
                      PropertyName = propertyInfo.Name,
                      GridAttribute = globalAttr,
                  }
                );
            }

            // This must be set before RenderHeader, which reads GridAttribute.RowHeight.
            gridModel.GridAttribute = globalAttr;
            // OrderBy is stable, so columns with equal Order keep the order GetProperties returned
            // them in.
            gridModel.Columns = gridModel.Columns.OrderBy(it => it.Order).ToList();
            gridModel.RenderHeader();

            return gridModel;
        }

        public static System.Windows.Controls.Border CreatDefaultBorder(this GridFactory factory, int x, int y, int totalrow, int totalcol)
        {
            var b = new System.Windows.Controls.Border()
            {
                BorderThickness = GetBorderThickness(factory, x, y, totalrow, totalcol),
            };
            b.SetBorderBrushKey(Weldalio.UI.BrushKeys.L1);
            return b;
        }

        public static System.Windows.Controls.Border CreatDefaultBorder(this GridFactory factory, UIElement child, int x, int y, int totalrow, int totalcol)
        {
            var b = CreatDefaultBorder(factory, x, y, totalrow, totalcol);
            b.Child = child;
            return b;
        }

        public static Thickness GetBorderThinessWithoutOuter(this GridFactory factory, int x, int y, int totalrow, int totalcol)
        {
            int t = 0;
            int d = 0;
            int l = 0;
            int r = 1;


            // Only the last column drops its right line. With totalcol 3, x=0 gives (0,0,1,0) and
            // x=2 gives (0,0,0,0).
            if (x == totalcol - 1)
            {
                r = 0;
            }

            Thickness thickness = new Thickness(l, t, r, d);
            return thickness;
        }

        public static Thickness GetOuterBorderThickness(this GridFactory factory, int y, int totalrow)
        {
            int t = 1;
            int d = 1;
            int l = 1;
            int r = 1;

            // Any y below totalrow loses the top line; for example, y=2 with totalrow=5 gives
            // (1,0,1,1).
            if (y < totalrow)
            {
                t = 0;
            }

            Thickness thickness = new Thickness(l, t, r, d);

            return thickness;
        }

        public static Thickness GetBorderThickness(this GridFactory factory, int x, int y, int totalrow, int totalcol)
        {
            int t = 1;
            int d = 1;
            int l = 1;
            int r = 1;

            // With totalcol 3, x=0 gives left 1 and x=1 or 2 gives left 0. The same rule applies
            // to y and the top line, so only row 0 gets a top line.
            if (x > 0 && x < totalcol)
            {
                l = 0;
            }

            if (y > 0 && y < totalrow)
            {
                t = 0;
            }

            var thickness = new Thickness(l, t, r, d);
            return thickness;
        }
    }
}
