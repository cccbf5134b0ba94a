/*
 * Holds the full list of dates for a history trend view; the list is readable and settable.
 */
using Weldalio.Core;
using GalvoLin.Abstractions;
using System;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    public interface INewHistoryTrendDate
    {
        List<DateTime> AllDates { set; get; }
    }
}
