/*
 * Single-method contract for raising the overlap event with any EventArgs.
 */
using System;

namespace Weldalio.Sdk
{
    public interface INewHistoryTrendOverlap
    {
        void RaiseOverlapEvent(EventArgs e);
    }
}
