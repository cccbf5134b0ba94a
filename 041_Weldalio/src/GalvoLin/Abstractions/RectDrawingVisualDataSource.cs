/*
 * Abstract base for a data source tied to one RectDrawingVisual, given at construction. Subclasses
 * supply the change event and say whether their data is complete.
 */
using System;

namespace GalvoLin.Abstractions
{
    public abstract class RectDrawingVisualDataSource
    {
        public RectDrawingVisual ConnectVisual;

        public RectDrawingVisualDataSource(RectDrawingVisual visual)
        {
            ConnectVisual = visual ?? throw new ArgumentNullException("please");
        }

        public abstract event VisualChanged VisualChangedHandler;


        public abstract bool IsDataComplete { get; }
    }
}
