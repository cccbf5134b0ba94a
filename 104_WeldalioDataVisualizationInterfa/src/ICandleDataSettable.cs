/*
 * The settable identity of a candle series: which security, at which period, over which
 * first-to-last candle span, and with which rights option.
 */
using System;
using Weldalio.Core;

namespace Weldalio.DataVisualization.Interface
{
    public interface ICandleDataSettable 
    {

        Security Security { get; set; }

        string SecurityName { get; set; }

        Period KLinePeriod { get; set; }

        DateTime FirstKLine { get; set; }

        DateTime LastKLine { get; set; }

        RightArgs RightOpt { get; set; }


    }
}
