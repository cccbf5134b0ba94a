/*
 * Handler type receiving SeriesData keyed by string, used by IIntersectable's event.
 */
using System.Collections.Generic;
using System.Windows;
using GalvoLin;
namespace GalvoLin.Abstractions
{
    public delegate void IntersectChangedHandler(Dictionary<string, SeriesData> data);
}
