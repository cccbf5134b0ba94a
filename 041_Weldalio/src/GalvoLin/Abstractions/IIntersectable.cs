/*
 * Declares an IntersectChanged event carrying SeriesData keyed by string.
 */
using System.Windows;
namespace GalvoLin.Abstractions
{
	public interface IIntersectable
	{
		event IntersectChangedHandler IntersectChanged;
	}
}
