/*
 * A drawing-visual contract that carries a settable list of ImageParameter entries.
 */
using System.Collections.Generic;
using GalvoLin.Interface;
using Weldalio.Interface;

namespace Weldalio.Common
{
    public interface IImageVisual : IPaintDrawingVisual
    {
        List<ImageParameter> Paramters { get; set; }
        
    }
}
