using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.MarketData;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Trade;
using Weldalio.Sdk.WebIntegration;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.Util;
using Weldalio.UI.Controls;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Media;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Runtime;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Xml.Schema;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Raised when a security request completes; the handler gets the requesting object and the
    /// reply it received.
    /// </summary>
    public delegate void ReqRequestEventHandler(RequestSecuritiy requestor, ReplyData data);
    /// <summary>
    /// Failure counterpart to ReqRequestEventHandler, with the same arguments, so one handler shape
    /// serves both outcomes.
    /// </summary>
    internal delegate void ReqRequestFail(RequestSecuritiy requestor, ReplyData data);
    /// <summary>
    /// Done and fail handlers for internal requests take only the reply, because the caller already
    /// holds its own request.
    /// </summary>
    internal delegate void internal_request_done_handler(ReplyData data);

    internal delegate void internal_request_fail_handler(ReplyData data);

    public delegate void stocklist_changed_handler(object e, EventArgs args);

    /// <summary>
    /// reloadAll tells the handler whether to rebuild the whole block or apply only the listed
    /// securities for the given id.
    /// </summary>
    public delegate void block_securities_changed_handler(int id, List<Security> listSecurities, bool reloadAll);
    public delegate void block_list_changed_handler(ReplyData relpyData);
    public delegate void open_summary_rank_window();
    /// <summary>
    /// isConflict, isUpload and version travel with the file list so the receiver can decide how to
    /// merge cloud and local copies.
    /// </summary>
    internal delegate void on_cloud_file_data_handler(List<CloudFile> files, bool isConflict, bool isUpload, int version);

    /// <summary>
    /// Width and height are passed as strings, so the receiver must parse them before use.
    /// </summary>
    public delegate void set_source_pop_window_rect(string width, string height, bool isFromMeta);

    public delegate void change_color_ui();

    /// <summary>
    /// reload defaults to false; callers pass true only when an existing overlap must be rebuilt
    /// for the security.
    /// </summary>
    public delegate void delegate_add_over_lap(Security security, string name, bool reload = false);

    public delegate void SelfStockChangedEventHandler(object sender, SelfStockChangedEventArgs args);

    public delegate void StrategyTypeChangedDelegate(object sender, StratrgyType type);

    /// <summary>
    /// Asynchronous: the returned task yields the string produced from the model.
    /// </summary>
    public delegate Task<string> TransferHandler(BratenorModel model);

    public delegate void ZoomLockChanged(bool isLocked);

    /// <summary>
    /// Process-wide static hooks. Whoever assigns a field last replaces any earlier handler, and a
    /// field stays null until something sets it, so invoke them with a null check.
    /// </summary>
    public static class command_delegate_class
    {
        public static delegate_add_over_lap add_over_lap_delegate;
        public static OverlapActionDelegate OverlapActionEnd;
        public static open_summary_rank_window open_summary_rank_window;
        public static change_color_ui change_color_ui;
        public static set_source_pop_window_rect SetSourcePopWindowRect;
        /// <summary>An anchor followed or unfollowed (its fid, "true"/"false"); "-100" asks for a refresh.</summary>
        public static Action<string, string> refresh_hot_followed;
        /// <summary>Follows the anchor of the card shown last.</summary>
        public static Action followed_anchor;
    }
}
