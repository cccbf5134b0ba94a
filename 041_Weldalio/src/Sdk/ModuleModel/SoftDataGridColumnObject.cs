/*
 * Describes one grid column by header text, text alignment and width, set through one of four
 * constructors; the setters are private, so the values cannot be changed from outside afterwards.
 * Values left out fall back to Center alignment and a width of 90. The name-only form gives Center
 * and 90, the name-and-width form gives Center and the given width, and the name-and-alignment
 * form gives the given alignment and 90.
 */
using System.Windows;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// 列表头数据类
    /// </summary>
    public class SoftDataGridColumnObject
    {
        public string Cloumnheadername
        {
            get;
            private set;
        }

        public TextAlignment Alignment
        {
            get;
            private set;
        }

        public double Width
        {
            get;
            private set;
        }

        public SoftDataGridColumnObject(string cloumnheadername, TextAlignment alignment, double width)
        {
            Cloumnheadername = cloumnheadername;
            Alignment = alignment;
            Width = width;
        }

        public SoftDataGridColumnObject(string cloumnheadername, TextAlignment alignment)
        {
            Cloumnheadername = cloumnheadername;
            Alignment = alignment;
            Width = 90;
        }

        public SoftDataGridColumnObject(string cloumnheadername)
        {
            Cloumnheadername = cloumnheadername;
            Alignment = TextAlignment.Center;
            Width = 90;
        }

        public SoftDataGridColumnObject(string cloumnheadername, double width)
        {
            Cloumnheadername = cloumnheadername;
            Alignment = TextAlignment.Center;
            Width = width;
        }
    }
}
