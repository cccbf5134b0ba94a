/*
 * Declares four small enums for the live-show module: AnchorCardMode (outside or inside a room),
 * InteractionRecordMode, WaringType and ViewpointRecordMode. Each is numbered from zero in
 * declaration order, so its first member is the value of an unset field.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using System.Windows.Ink;
using module.data;
using module.reactive;
using Client.Core;
using Client.Core.Loading;
using Client.Core.Themes;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using module;
using module.market;
using Module.Charting;
using handler = Client.Core.LoadRequestHandler;
using module.CodeJson;
using Newtonsoft.Json;
using Modules.QuotationData.Export;
using module.data.serverData2;
using Client.Core.Toolkit;
using System.Windows.Media.Effects;
using System.Net.Http;
using Autofac;
using Client.Infomine;
using Client.Core.Common;
using Weldalio.Sdk.infomine;
using Modules.Infomine;
using Client.Core.Workspaces;
using HttpLibrary;
using Module.SecurityList;
using Modules.AttractInvestment;
using Module.CheckVersion;
using Multilanguage;
using Module.NotificationCenter.push_message;
using Multilanguage.LanguageMgr;
using Player.Core.Loading;
using Client.Core.Toolkit.HttpGet;
using Module.NotificationCenter;


namespace Module.LiveShow
{
    public enum AnchorCardMode
    {
        OutRoom, InRoom
    }

    public enum InteractionRecordMode
    {
        Normal, AtResponse, Mine, Message
    }

    /// <summary>
    /// T1 to T5 carry the values 0 to 4, so T1 is the default.
    /// </summary>
    public enum WaringType
    {
        T1, T2, T3, T4, T5
    }

    public enum ViewpointRecordMode
    { 
        Normal,Response
    }
}
