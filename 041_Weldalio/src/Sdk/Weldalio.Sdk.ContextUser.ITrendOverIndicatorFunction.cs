/*
 * Gives access to the trend overlay indicator handler, which can be read or replaced.
 */
using Weldalio.Core;
using Weldalio.Context;
using GalvoLin.Abstractions;

namespace Weldalio.Sdk
{
    public interface ITrendOverIndicatorFunction
    {
        ITrendOverIndicator trendKLineHandler { get; set; }
    }
}
