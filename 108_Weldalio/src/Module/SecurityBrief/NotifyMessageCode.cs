/*
 * Declares an internal NotifyMessageCode with one member, ThemeLanguageChanged, visible only
 * within this assembly.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Autofac;
using System.Net.Http;
using System.Net.Http.Headers;
using Module.SecurityGrid;
using Module.SecurityList;
using Module.Level2Bidding;
using Module.TorteLio;
using System.Xaml;
using Weldalio.Core;
namespace Module.SecurityBrief
{
    internal enum NotifyMessageCode
    {
        ThemeLanguageChanged,
    }
}
