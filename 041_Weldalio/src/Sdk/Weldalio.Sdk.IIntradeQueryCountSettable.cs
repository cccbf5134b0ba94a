/*
 * Row window with a settable begin and total, a read-only visible count and a change event.
 */
using System;

namespace Weldalio.Sdk
{
    public interface IIntradeQueryCountSettable
    {
        int VisibleRowBegin { set; get; }
        int VisibleRowCount { get; }
        int TotalRowCount { set; get; }

        event Action VisibleRowChangedDelegate;
    }
}
