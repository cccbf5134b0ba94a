/*
 * Describes one tab: its header, the plugin group keys, and a function that turns those keys into
 * the plugin list shown under it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

using Weldalio.Core.DataModel;
using Weldalio.UI.Controls;
using Weldalio.EventAggragetor.Abstraction;
using CommunityToolkit.Mvvm.Messaging;
using Weldalio.Sdk;
using System.Windows;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.NanoApps.LegacyPages
{
    internal class TabItemModel
    {
        public string Header { get; set; }
        public Func<string[],List<CustomPluginInfo>> GetPluginsFunc { get; set; }
        public string[] PluginGroup { get; set; }
    }
}
