/*
 * Declares a delegate type whose handlers receive a head_scheme_selected_change_EventArgs, and the
 * BlockStockBarItemType enum, whose only member is Simple.
 */
using System.Windows;
using Microsoft.Expression.Drawing;
using System.Windows.Markup;
using Weldalio.UI;
using System.Xml.Serialization;
using Weldalio.Widgets;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk;
using System.Windows.Controls.Primitives;
using Weldalio.Sdk.@global;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System.Windows.Controls;
using System.Security.AccessControl;
using System.Timers;
using Weldalio.EventAggragetor;

namespace Weldalio.Widgets
{
    internal delegate void BoadTypeChangedHandler(head_scheme_selected_change_EventArgs args);


    public enum BlockStockBarItemType
    {
        Simple,
    }
}
