/*
 * A history trading view takes a new security and a date, with a latest flag.
 */
using Weldalio.Core;
using System;

namespace Weldalio.Sdk
{
    public interface IHistorySuperTrader
    {
        //修改时间控件UI
        void ChangeSecurity(Security security);

        void ChangeDate(DateTime time, bool islatest);
    }
}
