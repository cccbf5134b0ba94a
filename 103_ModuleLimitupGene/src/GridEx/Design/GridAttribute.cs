/*
 * Type-level settings that GridForEx reads when building a grid: line visibility, width (applied
 * only when nonzero), a font size resource key and the row height.
 */
using System;

namespace Module.LimitupGene.GridEx.Design
{
    [AttributeUsage(AttributeTargets.Class)]
    public class GridAttribute : Attribute
    {
        public bool IsShowLines
        {
            get; set;
        }



        public double Width
        {
            get; set;
        }

        public string BackGround
        {
            get; set;
        }

        /// <summary>
        /// Passed to SetFontSizeKey, so it names a resource key rather than a numeric size.
        /// </summary>
        public string FontSize
        {
            get;set;
        }

        public double RowHeight
        {
            get;set;
        }

    }
}
