/*
 * An abstract base that binds to the visual module passed to its constructor, which throws on
 * null. Subclasses supply the change event and the data-completeness flag.
 */
using System;

namespace GalvoLin.Abstractions
{
    public abstract class VisualAssembly
    {
        public VisualModule ConnectVisual;
        public VisualAssembly(VisualModule visual)
        {
            this.ConnectVisual = visual ?? throw new ArgumentNullException("please");
        }
        public abstract event VisualChangedHandler SeriesChanged;
        public abstract bool IsDataComplete { get; }
    }
}
