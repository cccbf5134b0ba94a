/*
 * Chart group contract: read the period and K-line range, or set the range by start and end time.
 * It also opens the function editor and reloads indicators for a page.
 */
using Weldalio.Core;
using System;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    public interface IChartGroupDataInterface
    {
        Period GetPeriod();

        KlineRange GetKlineRange();

        void SetKlineRange(DateTime startTime,DateTime endTime);

        void ShowFuncEditor(object sender, String type, Action onWindowClosed);

        void ReloadIndicators(List<string> candleindicator,string pageName);
    }
}
