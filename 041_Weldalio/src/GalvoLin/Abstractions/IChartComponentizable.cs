/*
 * Exposes a chart's series and its X and Y axis visuals as hash sets, so the same visual is held
 * only once, plus an event reporting series additions and removals.
 */
using System.Collections.Generic;
namespace GalvoLin.Abstractions
{
	public interface IChartComponentizable
	{
		HashSet<SeriesVisual> SeriesCollection { get; }

		HashSet<AxisVisual> AxisYCollection { get; }

		HashSet<AxisVisual> AxisXCollection { get; }

        event VisualChangedHandler SeriesChanged;
    }

    public enum Operations
    {
        Add,
        Remove
    }

    public delegate void VisualChangedHandler(VisualModule visual,Operations op);
}
