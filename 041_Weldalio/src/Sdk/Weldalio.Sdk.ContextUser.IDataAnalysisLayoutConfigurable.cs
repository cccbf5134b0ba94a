/*
 * WPF layout settings for analysis cells: a grid-length margin and a border thickness.
 */
using System.Windows;

namespace Weldalio.Sdk
{
    public interface IDataAnalysisLayoutConfigurable
    {
        GridLength CellMargin { set; get; }

        Thickness CellBorderThickness
        {
            set;
            get;
        }
    }
}
