/*
 * A plain Collection of Series; PlotCanvas draws its items in order.
 */
using System.Collections.ObjectModel;

namespace Battlefield.Standard.Widgets
{
    public class SeriesCollection : Collection<Series>
    {

    }
}
