/*
 * Declares BidMode, with volume-filter, money-filter and common modes, and WrapModes, with Order
 * and CheDan.
 */
using Weldalio.Core;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Microsoft.Expression.Drawing.Graph;
using module;
using Weldalio.Sdk.Controls;
using System.Windows.Threading;

namespace Module.Level2Bidding
{
    public enum BidMode
    {
        FilterVolume,
        FilterMoney,
        Common
    }
    public enum WrapModes{
        Order,
        CheDan
    }
}
