/*
 * Lists command kinds as an enum whose unnumbered members take the values 0 to 8 in declaration
 * order.
 */
using System.Windows;
using Weldalio.Core;
using Weldalio.Sdk.Misc;

namespace Weldalio.NanoApps.LegacyPages
{
    public enum FavoriteCommand
    {
        BlockChanged,
        Strategy,
        InterlligentGroup,
        BlockSameCol,/* 同一列表*/
        BlockSameColByTitle, /* 同一列表按照表头*/
        MyPosition,
        RightButtonClick,
        ShowBlockManagerSet,
        StarsSkyButtonClick
    }
}
