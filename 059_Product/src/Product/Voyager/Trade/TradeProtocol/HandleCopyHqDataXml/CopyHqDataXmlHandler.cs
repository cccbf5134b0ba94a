/*
 * Routes XML text received through copy-data messages by its root element. Request roots ask for
 * quote data, keyboard lookup lists or code registration, and are answered by sending XML back to
 * a window handle. Message roots carry commands that reset or reload account, position and
 * BS-point state in TradePointManager, and replies are acted on only for get_kline_bst. BS-point
 * work from replies and extern_register requests goes through one static queue, drained by a
 * single background loop and serialized by a one-slot semaphore. Registered securities and their
 * push jobs are static and shared by every handler instance; each change to the list rebuilds the
 * whole subscription, and pushes for registered codes are forwarded as notify_stockcode XML.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.SelfStockExtention;
using Weldalio.Sdk.TradeData;
using Weldalio.Sdk.TradeProtocol;
using Weldalio.Sdk.Util;
using Weldalio.Sdk.WebIntegration;
using Weldalio.Table;
using SortArgs = Weldalio.Core.SortArgs;
using Weldalio.UI.Theming;
using Weldalio.Util;
using Product.Voyager.Trade.Legacy;

namespace Product.Voyager.Trade.TradeProtocol.HandleCopyHqDataXml;

/// <summary>
/// Its only instance fields are the four readonly XML template strings; queues, flags,
/// registrations and push jobs are static and shared across instances.
/// </summary>
internal class CopyHqDataXmlHandler : IBatchProtocolHandler
{
	/// <summary>
	/// Lets one queued BS-point action run at a time; ExecuteBsPointProtocolAsync waits up to
	/// BsPointProtocolTimeout for the slot.
	/// </summary>
	private static readonly SemaphoreSlim BsPointProtocolSemaphore = new(1, 1);
	/// <summary>
	/// Pending BS-point actions in arrival order, each paired with a name that is used only in
	/// trace logs.
	/// </summary>
	private static readonly ConcurrentQueue<(Func<Task> action, string protocolName)> BsPointProtocolQueue = new();
	/// <summary>
	/// Time after a user_selchange or update_stockholding within which a get_kline_bst reply is
	/// expected; if none arrives, a missing-reply trace is written.
	/// </summary>
	private static readonly TimeSpan ExpectedKlineReplyTimeout = TimeSpan.FromSeconds(5);
	/// <summary>
	/// 1 while a drain loop owns the queue and 0 otherwise; it is changed only through Interlocked,
	/// so at most one drain loop runs.
	/// </summary>
	private static int _isBsPointQueueProcessing;
	/// <summary>
	/// Stamped by HandleXmlReply on each get_kline_bst reply. It starts at DateTime.MinValue, so a
	/// check made before any reply always finds the reply missing.
	/// </summary>
	private static DateTime _lastKlineReplyReceivedTime = DateTime.MinValue;

	/// <summary>
	/// Parses the copied text and dispatches on the root element name; unparseable text, a missing
	/// root or any other root name is dropped silently. Under a message root, children are handled
	/// in document order and each cmd is awaited before the next child. remove_bs_data runs inline
	/// but only posts its UI clear, and add_selfstock is async void, so the loop does not wait for
	/// it.
	/// </summary>
	public async Task ProcessBatchAsync(CopyDataMessage context)
	{
		var xmlDoc = HqDataXmlParser.GetXmlDocument(context.TradeMessage);
		if (xmlDoc == null)
		{
			return;
		}
		var rootElement = xmlDoc.DocumentElement;
		if (rootElement == null)
		{
			return;
		}
		var rootName = rootElement.Name;
		if (rootName == "request")
		{
			await HandleXmlRequest(xmlDoc.DocumentElement, context);
		}
		else if (rootName == "message")
		{
			// Non-element children such as text or comments are skipped, and element names other
			// than the three handled ones have no effect.
			foreach (var n in rootElement.ChildNodes)
			{
				if (n is not XmlElement messageElement)
				{
					continue;
				}
				if (messageElement.Name == "cmd")
				{
					// The cmd handler gets the root element and the raw XML text as well, because
					// login_info stores the full text and update_condition parses the root.
					await HandleXmlMessageCmd(messageElement, rootElement, HqDataXmlParser.GetXmlContent(context.TradeMessage), context.SourceHwnd);
				}
				else if (messageElement.Name == "remove_bs_data")
				{
					HandleXmlMessageRemoveBSData(messageElement);
				}
				else if (messageElement.Name == "add_selfstock")
				{
					HandleXmlMessageAddSelfStock(messageElement);
				}
			}
		}
		else if (rootName == "reply")
		{
			await HandleXmlReply(xmlDoc, context.SourceHwnd);
		}
	}

	/// <summary>
	/// Only replies whose /reply/request/cmd is get_kline_bst are acted on; every other reply is
	/// ignored.
	/// </summary>
	private async Task HandleXmlReply(XmlDocument xmlDoc, int hWnd)
	{
		var replyCmdNode = xmlDoc.SelectSingleNode("/reply/request/cmd");
		if (replyCmdNode != null && replyCmdNode.InnerText == "get_kline_bst")
		{
			// Read by the delayed check in ScheduleExpectedKlineReplyLog. It is set before parsing
			// is queued, so a reply counts as received even if its parse later waits on the
			// semaphore or fails.
			_lastKlineReplyReceivedTime = DateTime.Now;
			var qsid = xmlDoc.SelectSingleNode("/reply/request/param/qsid")?.InnerText ?? string.Empty;
			var zjzh = xmlDoc.SelectSingleNode("/reply/request/param/zjzh")?.InnerText ?? string.Empty;

			Weldalio.Sdk.Util.BsPointTraceLogHelper.Log(
				"copydata_reply_get_kline_bst_received",
				Weldalio.Sdk.Util.BsPointTraceLogHelper.BuildFields(
					("qsid", qsid),
					("zjzh", zjzh),
					("source_hWnd", hWnd.ToString()),
					("has_history_reply", (xmlDoc.SelectSingleNode("/reply/kline_bst_data_reply") != null).ToString()),
					("has_cache_reply", (xmlDoc.SelectSingleNode("/reply/kline_bst_data_reply_cache") != null).ToString()),
					("xml_length", xmlDoc.OuterXml.Length.ToString(CultureInfo.InvariantCulture))),
				xmlDoc.OuterXml,
				".xml");
			// ParseJson runs later on the queue's background loop rather than on this call's
			// thread, and receives the cmd node of the reply.
			QueueBsPointProtocol(() => TradePointManager.instance.ParseJson(replyCmdNode, hWnd), "get_kline_bst");
		}
	}

	/// <summary>
	/// Enqueues first, then tries to claim the processing flag. If CompareExchange sees 0, this
	/// caller sets it to 1 and starts the drain loop; otherwise the loop already running picks the
	/// item up. With 20 or more items pending, a backlog trace is written on every enqueue.
	/// </summary>
	private static void QueueBsPointProtocol(Func<Task> action, string protocolName)
	{
		BsPointProtocolQueue.Enqueue((action, protocolName));
		if (BsPointProtocolQueue.Count >= 20)
		{
			Weldalio.Sdk.Util.BsPointTraceLogHelper.Log(
				"bs_protocol_queue_backlog",
				Weldalio.Sdk.Util.BsPointTraceLogHelper.BuildFields(
					("protocol", protocolName),
					("queue_count", BsPointProtocolQueue.Count.ToString(CultureInfo.InvariantCulture))));
		}

		if (Interlocked.CompareExchange(ref _isBsPointQueueProcessing, 1, 0) == 0)
		{
			_ = Task.Run(ProcessBsPointProtocolQueueAsync);
		}
	}

	/// <summary>
	/// Drains until TryDequeue finds nothing, awaiting each action before taking the next, so
	/// actions run in enqueue order.
	/// </summary>
	private static async Task ProcessBsPointProtocolQueueAsync()
	{
		try
		{
			while (BsPointProtocolQueue.TryDequeue(out var queuedProtocol))
			{
				await ExecuteBsPointProtocolAsync(queuedProtocol.action, queuedProtocol.protocolName).ConfigureAwait(false);
			}
		}
		finally
		{
			// Clearing the flag and then re-checking the queue covers an item enqueued after the
			// last TryDequeue failed but while the flag was still 1. That enqueuer saw 1 and
			// started nothing, so without this check the item would wait for the next enqueue. The
			// second CompareExchange keeps the restart to a single loop if an enqueuer races here
			// too.
			Interlocked.Exchange(ref _isBsPointQueueProcessing, 0);
			if (!BsPointProtocolQueue.IsEmpty && Interlocked.CompareExchange(ref _isBsPointQueueProcessing, 1, 0) == 0)
			{
				_ = Task.Run(ProcessBsPointProtocolQueueAsync);
			}
		}
	}

	/// <summary>
	/// Runs one queued action under the semaphore. If the slot does not become free within
	/// BsPointProtocolTimeout, the action is logged and dropped, not requeued.
	/// </summary>
	private static async Task ExecuteBsPointProtocolAsync(Func<Task> action, string protocolName)
	{
		var acquired = await BsPointProtocolSemaphore.WaitAsync(BsPointProtocolTimeout).ConfigureAwait(false);
		if (!acquired)
		{
			Weldalio.Sdk.Util.BsPointTraceLogHelper.Log(
				"bs_protocol_wait_timeout",
				Weldalio.Sdk.Util.BsPointTraceLogHelper.BuildFields(
					("protocol", protocolName),
					("timeout_ms", ((int)BsPointProtocolTimeout.TotalMilliseconds).ToString(CultureInfo.InvariantCulture))));
			return;
		}

		try
		{
			await action().ConfigureAwait(false);
		}
		catch (Exception ex)
		{
			Weldalio.Sdk.Util.BsPointTraceLogHelper.Log(
				"bs_protocol_execute_exception",
				Weldalio.Sdk.Util.BsPointTraceLogHelper.BuildFields(("protocol", protocolName), ("exception", ex.ToString())));
			// The rethrow ends the drain loop's while; its finally block then starts a fresh loop
			// if items remain, so one failing action does not stall the rest of the queue.
			throw;
		}
		finally
		{
			// Reached only on the acquired path, because the timeout path returns before the try.
			BsPointProtocolSemaphore.Release();
		}
	}

	/// <summary>
	/// Resolves the item elements into securities first, then adds them through the dispatcher and
	/// logs the count there. A null node list is logged and nothing is added.
	/// </summary>
	private async void HandleXmlMessageAddSelfStock(XmlElement addSelfStock)
	{
		var nodeList = addSelfStock.SelectNodes("item");
		if (nodeList == null)
		{
			Weldalio.Core.Protocols.Logger.Info("[add selfstock] parse xml error");
			return;
		}

		var securities = await TradeProtocolHelper.GetSecuritiesFromXml(nodeList);
		await Application.Current.Dispatcher.BeginInvoke(
			() =>
			{
				SelfStockHelper.AddSecurity(securities);
				Weldalio.Core.Protocols.Logger.Info(string.Format("[add selfstock] add {0} stocks", securities.Count));
			});
	}

	/// <summary>
	/// Deletes the cached BS-point file of one account and clears the loaded points. The file name
	/// is qsid and zjzh joined with no separator: qsid "12" and zjzh "345" give
	/// users\&lt;account&gt;\BSData\12345 under the application base directory.
	/// </summary>
	private void HandleXmlMessageRemoveBSData(XmlElement removeBSData)
	{
		if (removeBSData == null)
		{
			return;
		}

		var qsid = removeBSData.Attributes["qsid"].Value;
		var zjzh = removeBSData.Attributes["zjzh"].Value;
		var bsDataFolder = Path.GetFullPath(Path.Combine(
			AppDomain.CurrentDomain.BaseDirectory,
			"users\\" + NewProtocol.CurrentToken.Info.Account + "\\BSData\\"));
		// GetFullPath resolves any ".." segments before the containment test, so the test below
		// sees the real target path.
		var path = Path.GetFullPath(Path.Combine(bsDataFolder, qsid + zjzh));
		// The folder path keeps its trailing separator, so StartsWith rejects a sibling such as
		// BSDataOld. The length test rejects a path equal to the folder itself, which happens when
		// both qsid and zjzh are empty.
		var isInsideBsDataFolder = path.Length > bsDataFolder.Length
			&& path.StartsWith(bsDataFolder, StringComparison.OrdinalIgnoreCase);
		Weldalio.Sdk.Util.BsPointTraceLogHelper.Log(
			"bs_remove_bs_data_received",
			Weldalio.Sdk.Util.BsPointTraceLogHelper.BuildFields(("qsid", qsid), ("zjzh", zjzh), ("path", path)));

		if (isInsideBsDataFolder && File.Exists(path))
		{
			WeldalioFileHelper.Delete(path);
			// The clear is posted to the UI thread without awaiting, and happens only when a file
			// was actually deleted.
			Application.Current.Dispatcher.BeginInvoke(() => TradePointManager.instance.Clear());
		}

		Logger.Info("清理k线历史bs点数据");
	}

	/// <summary>
	/// Handles one cmd element by its inner text; text other than the five handled commands does
	/// nothing.
	/// </summary>
	private async Task HandleXmlMessageCmd(XmlElement cmdNode, XmlElement rootElement, string strXmlData, int hWnd)
	{
		var xmlDoc = cmdNode.OwnerDocument;
		if (cmdNode.InnerText == "xd_exit")
		{
			Weldalio.Sdk.Util.BsPointTraceLogHelper.Log("bs_copydata_account_login_exit");
			var pdld = TradeProtocolHelper.GetDataByHandle("Xiadan", hWnd);
			trader_instance.instance.is_loging = false;
			await Application.Current.Dispatcher.InvokeAsync(
				() =>
				{
					TradePointManager.instance.RefreshBTSTrendDataReply();
					TradePointManager.instance.RefreshBTSCandleDataReply();
					TradePointManager.instance.Clear();
				});
			if (pdld != null && pdld.is_login)
			{
				pdld.is_login = false;
			}

			// Sends the web layer an array text: the account trade code joined to "|cmd=xd_exit"
			// as a quoted string, followed by the cefWebCenter type value unquoted.
			cefWebCenter.instance.CallBackJs(
				"[\"" + trader_instance.instance.account_trade_code + "|cmd=xd_exit\"," + cefWebCenter.instance.type + "]");
		}
		else if (cmdNode.InnerText == "update_stockholding")
		{
			// The missing-reply timer starts before positions are reloaded, so its five-second
			// window covers the whole reload.
			ScheduleExpectedKlineReplyLog("update_stockholding");
			// The lambda is passed as an Action, which makes it async void. This await therefore
			// returns once the lambda reaches its first await, and the next message child can be
			// handled before parsing and the refreshes finish.
			await Application.Current.Dispatcher.InvokeAsync(
				new Action(async () =>
				{
					// Positions are cleared before parsing, so holdings stay empty if the next
					// sibling is not a data element with a list child.
					PositionManager.Clear();
					// This is an async lambda typed as Func<Task>, so Task.Run waits for
					// PositionManager.Parse to finish before the refresh below starts.
					Func<Task> parsePositions = async () =>
					{
						// The positions payload is read from the element directly after cmd, in
						// the shape data/list.
						var nextSibling = cmdNode.NextSibling;
						if (nextSibling is { Name: "data" })
						{
							var dataList = nextSibling.SelectSingleNode("list");
							if (dataList != null)
							{
								await PositionManager.Parse(dataList as XmlElement);
							}
						}
					};
					await Task.Run(parsePositions);
					TradePointManager.instance.RefreshBTSTrendDataReply();
					TradePointManager.instance.RefreshBTSCandleDataReply();
					ConsoleCommands.app_reload_drawline_command.command.Execute(
						null,
						Application.Current.MainWindow);
				}));
		}
		else if (cmdNode.InnerText == "login_info")
		{
			// encode="1" on the message root turns account encoding on; nothing in this method
			// turns it off again, so the flag stays set for later messages.
			var message = xmlDoc.SelectSingleNode("/message");
			if (message != null)
			{
				var encodeAttribute = message.Attributes["encode"];
				if (encodeAttribute != null && encodeAttribute.Value == "1")
				{
					TradePointManager.instance.IsEnableAccountEnCode = true;
				}
			}

			// The raw XML text of the whole message is stored, not the parsed node.
			TradeAccountManger.instance.SaveTradeAccount(strXmlData);
		}
		else if (cmdNode.InnerText == "user_selchange")
		{
			var message = xmlDoc.SelectSingleNode("/message");
			if (message != null)
			{
				var encodeAttribute = message.Attributes["encode"];
				if (encodeAttribute != null && encodeAttribute.Value == "1")
				{
					TradePointManager.instance.IsEnableAccountEnCode = true;
				}

				// A missing item element or missing attributes become empty strings, so the
				// account string is at least "qsid=&zjzh=".
				var itemNode = xmlDoc.SelectSingleNode("/message/item");
				var selectedQsid = itemNode?.Attributes["qsid"]?.Value ?? string.Empty;
				var selectedZjzh = itemNode?.Attributes["zjzh"]?.Value ?? string.Empty;
				var str_ret = "qsid=" + selectedQsid + "&zjzh=" + selectedZjzh;
				var selectionKey = itemNode?.Attributes["usekey"]?.Value;
				// Without a usekey, the selection key joins four attributes with "|". For example,
				// qsid "12", zjzh "345" and no accounttype or yybrid give "12|345||".
				if (string.IsNullOrWhiteSpace(selectionKey))
				{
					var selectedAccountType = itemNode?.Attributes["accounttype"]?.Value ?? string.Empty;
					var selectedYybrid = itemNode?.Attributes["yybrid"]?.Value ?? string.Empty;
					selectionKey = selectedQsid + "|" + selectedZjzh + "|" + selectedAccountType + "|" + selectedYybrid;
				}

				TradePointManager.instance.ObserveCandleAccountSelection(selectionKey);
				Weldalio.Sdk.Util.BsPointTraceLogHelper.Log(
					"bs_copydata_user_selchange",
					Weldalio.Sdk.Util.BsPointTraceLogHelper.BuildFields(("account", str_ret)));
				await Application.Current.Dispatcher.InvokeAsync(
					() =>
					{
						// The comparison key is qsid and zjzh concatenated, e.g. "12345", and it
						// is compared ordinally with CandleZjzh. An empty key or a different
						// account clears the points, reparses the account and sends a new
						// get_kline_bst request. The same account only logs a duplicate, and both
						// refreshes run in either case.
						var selectedAccountKey = selectedQsid + selectedZjzh;
						var currentAccountKey = TradePointManager.instance.CandleZjzh;
						if (string.IsNullOrWhiteSpace(selectedAccountKey)
							|| !string.Equals(currentAccountKey, selectedAccountKey, StringComparison.Ordinal))
						{
							TradePointManager.instance.Clear(true);
							TradePointManager.instance.ParseCnadleBSAccountInfo(str_ret);
							TradeProtocolHelper.SendKlineBstRequest(TradeCopyDataReceiver.Current.MainWindowHandle, hWnd, "user_selchange");
						}
						else
						{
							Weldalio.Sdk.Util.BsPointTraceLogHelper.Log(
								"bs_copydata_user_selchange_duplicate",
								Weldalio.Sdk.Util.BsPointTraceLogHelper.BuildFields(("account", str_ret)));
						}

						TradePointManager.instance.RefreshBTSTrendDataReply();
						TradePointManager.instance.RefreshBTSCandleDataReply();
					});
				// Started only after the dispatcher work completes, because this InvokeAsync takes
				// a plain Action and the await waits for it.
				ScheduleExpectedKlineReplyLog("user_selchange");
			}

			// Runs for every user_selchange, even when the message element is missing.
			TradeProtocolFactory.GetInstance().ShowTrendDate.ClearCache();
		}
		else if (cmdNode.InnerText == "update_condition")
		{
			// Receives the whole root element, not the cmd node.
			Weldalio.Sdk.TradeData.ConditionOrderManager.Parse(rootElement);
		}
	}

	/// <summary>
	/// Logs the trigger now, then checks five seconds later whether a get_kline_bst reply arrived
	/// within the last five seconds. For example, if triggered at t=0, the check runs near t=5 with
	/// a cutoff near t=0. A reply at t=2 suppresses the log, while a reply at t=-1, before the
	/// trigger, does not.
	/// </summary>
	private static void ScheduleExpectedKlineReplyLog(string trigger)
	{
		// The account values are captured now, so the delayed log names the account selected at
		// trigger time even if the selection changes meanwhile.
		var qsid = TradePointManager.instance.CANDLEQSID ?? string.Empty;
		var zjzh = TradePointManager.instance.CANDLEZJZH ?? string.Empty;
		Weldalio.Sdk.Util.BsPointTraceLogHelper.Log(
			"bs_expected_kline_reply_trigger",
			Weldalio.Sdk.Util.BsPointTraceLogHelper.BuildFields(
				("trigger", trigger),
				("qsid", qsid),
				("zjzh", zjzh)));
		_ = Task.Run(async () =>
		{
			await Task.Delay(ExpectedKlineReplyTimeout).ConfigureAwait(false);
			if (_lastKlineReplyReceivedTime >= DateTime.Now - ExpectedKlineReplyTimeout)
			{
				return;
			}

			Weldalio.Sdk.Util.BsPointTraceLogHelper.Log(
				"expected_kline_bst_reply_missing",
				Weldalio.Sdk.Util.BsPointTraceLogHelper.BuildFields(
					("trigger", trigger),
					("qsid", qsid),
					("zjzh", zjzh),
					("timeout_ms", ((int)ExpectedKlineReplyTimeout.TotalMilliseconds).ToString(CultureInfo.InvariantCulture))));
		});
	}

	/// <summary>
	/// Takes the first matching branch in a fixed order: kind="xdreq", then add registration
	/// (eventkey AskHqAddCodeLook or an add_stockcode node), then removal, then uid="1" keyboard
	/// lookup, then extern_register, and last the is_support_wnd_ontop query. A request matching
	/// several goes only to the first, so kind="xdreq" with an add_stockcode node is treated as a
	/// data request.
	/// </summary>
	private async Task HandleXmlRequest(XmlElement requestNode, CopyDataMessage context)
	{
		var hWndSendMsg = context.SourceHwnd;

		var add_updown_node = requestNode.SelectSingleNode("push_data_root/add_stockcode");
		var del_updown_node = requestNode.SelectSingleNode("push_data_root/del_stockcode");
		if (requestNode.Attributes["kind"] != null && (requestNode.Attributes["kind"].Value == "xdreq"))
		{
			context.ProtocalName = "xdreq";
			await OnHandleXMLData(requestNode, CopyDataHqDataXmlType.RequestHq);

		}
		else if ((requestNode.Attributes["eventkey"] != null && (requestNode.Attributes["eventkey"].Value == "AskHqAddCodeLook")) || add_updown_node != null)
		{
			context.ProtocalName = "registor_codes";
			await OnHandleXMLData(requestNode, CopyDataHqDataXmlType.registor_codes);
		}
		else if ((requestNode.Attributes["eventkey"] != null && (requestNode.Attributes["eventkey"].Value == "AskHqDelCodeLook")) || del_updown_node != null)
		{
			context.ProtocalName = "unregistor_codes";
			await OnHandleXMLData(requestNode, CopyDataHqDataXmlType.unregistor_codes);
		}
		else if (requestNode.Attributes["uid"] != null && (requestNode.Attributes["uid"].Value == "1"))
		{
			context.ProtocalName = "keyboard";
			var icon_logo = requestNode.SelectSingleNode("market_stock_info");
			if (icon_logo != null)
			{
				// Always "1" here, because this branch is entered only when uid equals "1".
				var uid = "1";
				if (requestNode.Attributes["uid"] != null)
				{
					uid = requestNode.Attributes["uid"].Value;
				}

				Logger.Info(string.Format("交易键盘精灵请求"));
				// block together with markets takes the block lookup, and markets alone lists
				// whole markets; without a markets attribute nothing is sent.
				if (icon_logo.Attributes["block"] != null && icon_logo.Attributes["markets"] != null)
				{
					HandleXiadanKeyboardBlockRequest(icon_logo.Attributes["block"].Value, icon_logo.Attributes["markets"].Value, uid);
				}
				else if (icon_logo.Attributes["markets"] != null)
				{
					HandleXiadanKeyboardInfoRequest(icon_logo.Attributes["markets"].Value, uid);
				}
			}
		}
		else if (requestNode.SelectSingleNode("extern_register") != null)
		{
			var extern_register = requestNode.SelectSingleNode("extern_register");

			XmlNode icon_logo = extern_register.SelectSingleNode("icon_logo");

			if (icon_logo != null)
			{
				context.ProtocalName = "trend_bs";
				Weldalio.Sdk.Util.BsPointTraceLogHelper.Log(
					"copydata_request_extern_register_icon_logo_received",
					Weldalio.Sdk.Util.BsPointTraceLogHelper.BuildFields(
						("source_hWnd", hWndSendMsg.ToString()),
						("xml_length", requestNode.OwnerDocument?.OuterXml.Length.ToString(CultureInfo.InvariantCulture) ?? "0")),
					requestNode.OwnerDocument?.OuterXml,
					".xml");
				// The captured icon_logo node may have its market values rewritten in place before
				// ParseXml reads it. The trend refresh is posted to the UI only while is_loging is
				// true.
				QueueBsPointProtocol(async () =>
				{
					CorrectRegisteredHongKongTradeMarkets(icon_logo);
					TradePointManager.instance.ParseXml(icon_logo, hWndSendMsg);
					if (trader_instance.instance.is_loging == true)
					{
						await Application.Current.Dispatcher.InvokeAsync(() => { TradePointManager.instance.RefreshBTSTrendDataReply(); });
					}
				}, "extern_register_icon_logo");
			}

		}
		else
		{
			var cmd = requestNode.SelectSingleNode("cmd");

			if (cmd != null && cmd.InnerText == "is_support_wnd_ontop")
			{
				// The fixed reply is sent straight back to the window that sent the request.
				var doc = new XmlDocument();
				doc.LoadXml(reply_is_support_wnd_ontop);
				var out_data = doc.InnerXml;
				IpcHelpers.SendCopyXmlData(TradeCopyDataReceiver.Current.MainWindowHandle, (IntPtr)hWndSendMsg, out_data, out_data.Length, false);
			}

		}
	}

	/// <summary>
	/// Rewrites the market of each add/data/item whose code starts with "HK", in any case, to the
	/// market ID of the registered Hong Kong security with the same code. Items without a matching
	/// registration keep their market. When no item starts with "HK", the registered list is not
	/// read at all.
	/// </summary>
	private static void CorrectRegisteredHongKongTradeMarkets(XmlNode iconLogoNode)
	{
		var hongKongItems = iconLogoNode?
			.SelectNodes("add/data/item")?
			.Cast<XmlNode>()
			.Where(item => item.SelectSingleNode("code")?.InnerText?.StartsWith("HK", StringComparison.OrdinalIgnoreCase) == true)
			.ToList() ?? new List<XmlNode>();
		if (hongKongItems.Count == 0)
		{
			return;
		}

		// Restore the Hong Kong market of each item from the registered securities.
		var securitiesByCode = SnapshotRegisteredSecurities()
			.Where(security => !Security.IsNullOrBad(security) && security.Market.IsOneOfHongkong())
			.GroupBy(security => security.Code.ToString(), StringComparer.OrdinalIgnoreCase)
			.ToDictionary(
				group => group.Key,
				group => group.First(),
				StringComparer.OrdinalIgnoreCase);
		// securitiesByCode matches codes ignoring case; when several registered securities share a
		// code, the first in registration order is used.
		foreach (var item in hongKongItems)
		{
			var code = item.SelectSingleNode("code")?.InnerText;
			var marketNode = item.SelectSingleNode("market");
			if (!string.IsNullOrWhiteSpace(code)
				&& marketNode != null
				&& securitiesByCode.TryGetValue(code, out var registeredSecurity)
				&& !Security.IsNullOrBad(registeredSecurity))
			{
				marketNode.InnerText = registeredSecurity.Market.Info.OldID.ToString(CultureInfo.InvariantCulture);
			}
		}
	}

	/// <summary>
	/// Answers a keyboard lookup for whole markets. info is a comma list of old market IDs with
	/// empty entries skipped, so a value like "A,B," yields two markets. A list with no non-empty
	/// entries sends nothing.
	/// </summary>
	private void HandleXiadanKeyboardInfoRequest(string info, string uid)
	{
		var childMarkets = info.Split(',');
		var ChildMarkets = new List<Market>();
		foreach (var market in childMarkets)
		{
			if (!string.IsNullOrEmpty(market))
			{
				var m = Market.ParseFromOldID(market);
				ChildMarkets.Add(m);
			}
		}

		if (ChildMarkets.Count > 0)
		{
			// Both window handles are read before the background task starts, so the reply goes to
			// the Xiadan window found at request time.
			nint u_hwnd = XiaDanHelper.GetFirstHandle("Xiadan");
			nint hwnd = TradeCopyDataReceiver.Current.MainWindowHandle;
			_ = Task.Run(async () =>
			{
				var node = new XmlDocument();
				// The template holds market_stock_info twice: the one under request echoes the
				// requested markets, and the one directly under reply collects the stock rows.
				node.LoadXml(reply_hq_market_stock_info_head);
				var root_node = node.SelectSingleNode("reply");
				if (root_node != null)
				{
					//构造返回字段,给交易那边使用
					var att = node.CreateAttribute("uid");
					att.Value = uid;
					root_node.Attributes.Append(att);

					var requestNode = root_node.SelectSingleNode("request");

					if (requestNode != null)
					{
						var uidAttribute = node.CreateAttribute("uid");
						uidAttribute.Value = uid;
						requestNode.Attributes.Append(uidAttribute);

						var request_icon_logo = requestNode.SelectSingleNode("market_stock_info");

						if (request_icon_logo != null)
						{
							var marketsAttribute = node.CreateAttribute("markets");
							marketsAttribute.Value = info;
							request_icon_logo.Attributes.Append(marketsAttribute);
						}
					}
				}

				// Markets are queried one after another. A failed list is logged and skipped, so
				// the reply may hold only some rows, or none, but is still sent.
				foreach (var market in ChildMarkets)
				{
					var result = await DataCenter.Current.RequestMarketSecurityListV2(market, 0, 0, QuoteFields.full_code, SortOrder.None);
					if (result.IsBad)
					{
						Logger.Info("初始化失败");
						continue;
					}

					var data = new RealtimeReplyData(result);
					foreach (var item in data.data)
					{
						var dic = new Dictionary<string, int>();
						ChildMarkets.ForEach(childMarket => { dic[childMarket.ToString()] = childMarket.Info.OldID; });
						var outsec = item.Key;
						var market_stock_info = root_node?.SelectSingleNode("market_stock_info");
						if (market_stock_info != null)
						{
							var node_add = node.CreateElement("stock");
							var att_code = node.CreateAttribute("code");
							att_code.Value = outsec.Code.ToString();
							node_add.Attributes.Append(att_code);

							var att_market = node.CreateAttribute("market");
							// Each row carries the code, the security's own old market ID, its
							// name and the first pinyin letters of that name from PingYinHelpers.
							att_market.Value = outsec.Market.Info.OldID.ToString();
							node_add.Attributes.Append(att_market);

							var att_name = node.CreateAttribute("name");
							var securityName = item.Value[QuoteFields.security_name];
							att_name.Value = securityName.ValueAsString();
							node_add.Attributes.Append(att_name);

							var att_pyjc = node.CreateAttribute("pyjc");
							var pyjc = PingYinHelpers.GetFirstSpell(att_name.Value);
							att_pyjc.Value = pyjc;
							node_add.Attributes.Append(att_pyjc);

							market_stock_info.AppendChild(node_add);
						}
					}
				}

				var out_data = node.InnerXml;
				IpcHelpers.SendCopyXmlData(hwnd, (IntPtr)u_hwnd, out_data, out_data.Length, false);
				Logger.Info(String.Format("发送键盘精灵信息给交易{0},总字节：{1}", u_hwnd.ToString(), out_data.Length));
			});
		}
	}

	/// <summary>
	/// Answers a keyboard lookup for one block. blockID is parsed as hexadecimal, so "1A" gives
	/// block 26; a value that fails to parse sends no reply.
	/// </summary>
	private void HandleXiadanKeyboardBlockRequest(string blockID, string market, string uid)
	{
		int blockNumber;
		if (int.TryParse(blockID, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out blockNumber))
		{
			var u_hwnd = XiaDanHelper.GetFirstHandle("Xiadan");
			var hwnd = TradeCopyDataReceiver.Current.MainWindowHandle;

			_ = Task.Run(
				async () =>
				{
                        var sortArgs = new SortArgs(0, 0, SortOrder.Ascending, QuoteFields.security_name);
                        // The block is requested sorted by security name ascending, and the rows
                        // keep that order.
                        var result = await DataCenter.Current.RequestSortedCollectionV2(blockNumber, sortArgs);
						// On a timeout or bad response, only an error is logged and the requester
						// gets no reply.
						if (result.IsTimeOutResponse || result.IsBad)
						{
							Logger.Error("下单 键盘精灵请求超时：blockID：" + blockID);
							return;
						}

                        var data = result.AsSecurityDic();
						var node = new XmlDocument();
						node.LoadXml(reply_hq_market_stock_info_head);
						var root_node = node.SelectSingleNode("reply");
						if (root_node != null)
						{
							//构造返回字段,给交易那边使用
							var att = node.CreateAttribute("uid");
							att.Value = uid;
							root_node.Attributes.Append(att);
							var requestNode = root_node.SelectSingleNode("request");

							//构造block和market属性
							if (requestNode != null)
							{
								var uidAttribute = node.CreateAttribute("uid");
								uidAttribute.Value = uid;
								requestNode.Attributes.Append(uidAttribute);

								var request_icon_logo = requestNode.SelectSingleNode("market_stock_info");
								if (request_icon_logo != null)
								{
									var marketsAttribute = node.CreateAttribute("markets");
									marketsAttribute.Value = market;
									request_icon_logo.Attributes.Append(marketsAttribute);
								}
							}

							foreach (var item in data)
							{
								var outsec = item.Key;
								// Only securities whose OldIdOrNewMarket equals the market string
								// exactly are listed; other members of the block are left out.
								if ((outsec.Market.OldIdOrNewMarket == market))
								{
									var market_stock_info = root_node?.SelectSingleNode("market_stock_info");
									if (market_stock_info != null)
									{
										var node_add = node.CreateElement("stock");
										var att_code = node.CreateAttribute("code");
										att_code.Value = outsec.Code.ToString();
										node_add.Attributes.Append(att_code);

										var att_market = node.CreateAttribute("market");
										att_market.Value = outsec.Market.OldIdOrNewMarket;
										node_add.Attributes.Append(att_market);

										var att_name = node.CreateAttribute("name");
										var securityName = item.Value[QuoteFields.security_name];
										att_name.Value = securityName.ValueAsString();
										node_add.Attributes.Append(att_name);

										var att_pyjc = node.CreateAttribute("pyjc");
										var pyjc = PingYinHelpers.GetFirstSpell(att_name.Value);
										att_pyjc.Value = pyjc;
										node_add.Attributes.Append(att_pyjc);

										market_stock_info.AppendChild(node_add);
									}
								}
							}

							var out_data = node.InnerXml;
							IpcHelpers.SendCopyXmlData(hwnd, (IntPtr)u_hwnd, out_data, out_data.Length, false);
							Logger.Info(string.Format("发送键盘精灵信息给交易{0},{1},{2}, 总字节：{3}", u_hwnd.ToString(), blockID, market, out_data.Length));
						}

				});
		}
	}

	/// <summary>
	/// Skeleton for quote-data replies. Its translatetable already lists snew and zhangdiefu, which
	/// is why OnHandleXMLData does not append translate items for those two names.
	/// </summary>
	private readonly string reply_hq_xml_head =
		"<?xml version=\"1.0\" encoding=\"GB2312\"?> <reply period=\"0\" uid=\"0\"><request><stockcode></stockcode><datatime begian=\"-1\" end=\"0\"/><datatype></datatype></request><translatetable><item id=\"3837076\" name=\"snew\"/><item id=\"3837076\" name=\"snew.SNEW\"/><item id=\"199112\" name=\"zhangdiefu\"/><item id=\"199112\" name=\"zhangdiefu.ZHANGDIEFU\"/><item id=\"1\" name=\"DATETIME\"/></translatetable><dataresult></dataresult></reply>";
	
	/// <summary>
	/// Turns a request into quote work. For RequestHq it builds the reply document and two field
	/// lists, then hands them to handle_hq_xml_from_xiadan. registor_codes and unregistor_codes
	/// resolve their item lists into securities and update the shared registration.
	/// </summary>
	private async Task OnHandleXMLData(XmlNode root_node, CopyDataHqDataXmlType type)
	{

        switch (type)
        {
            case CopyDataHqDataXmlType.RequestHq:
                // Used when the request has no period attribute; only a period of "8192" selects
                // the request_data_next path later.
                string period = "0;";
                var att_period = root_node.Attributes["period"];
                if (att_period != null)
                {
                    period = att_period.Value;

                }

                var sec_list = await TradeProtocolHelper.GetSecuritiesFromXml(root_node.SelectNodes("stockcode/item"));
                var datatype_list = root_node.SelectNodes("datatype/item");
                var replyDoc = new XmlDocument();
                replyDoc.LoadXml(reply_hq_xml_head);
                var newNode_stockcode = replyDoc.SelectSingleNode("reply/request/stockcode");
                foreach (var security in sec_list)
                {
                    var itemElement = replyDoc.CreateElement("item");
                    newNode_stockcode.AppendChild(itemElement);
                    var marketElement = replyDoc.CreateElement("market");
                    // Codes are echoed with the parent old market ID, not the security's own
                    // market ID.
                    marketElement.InnerText = security.Market.ParentOldId.ToString();
                    itemElement.AppendChild(marketElement);
                    var codeElement = replyDoc.CreateElement("stockcode");
                    codeElement.InnerText = security.Code.ToString();
                    itemElement.AppendChild(codeElement);
                }

                var replyRequestNode = replyDoc.SelectSingleNode("reply/request");
                // Every request attribute is copied onto reply/request. Append replaces an
                // attribute with the same name, so the request's period and uid override the
                // template's "0" values.
                foreach (XmlAttribute sourceAttribute in root_node.Attributes)
                {
                    var copiedAttribute = replyDoc.CreateAttribute(sourceAttribute.Name);
                    copiedAttribute.Value = sourceAttribute.Value;
                    replyRequestNode.Attributes.Append(copiedAttribute);
                }

                var datatypeNode = replyDoc.SelectSingleNode("reply/request/datatype");
                var translateTableNode = replyDoc.SelectSingleNode("reply/translatetable");
                var arrEx = new List<QuoteField>();
                var extraFields = new List<QuoteField>();
                // Names missing from FieldTree.fields_map are skipped entirely and appear neither
                // in datatype nor among the requested fields. Each known name is added to the
                // reply's datatype list, and its translate item carries the full FieldID.
                foreach (XmlNode datatypeItem in datatype_list)
                {
                    var fieldName = datatypeItem.Attributes["name"].Value;
                    Field field;
                    if (FieldTree.fields_map.TryGetValue(fieldName, out field))
                    {
                        var fieldItem = replyDoc.CreateElement("item");
                        var fieldAttribute = replyDoc.CreateAttribute("name");
                        fieldAttribute.Value = fieldName;
                        fieldItem.Attributes.Append(fieldAttribute);
                        datatypeNode.AppendChild(fieldItem);

                        fieldItem = replyDoc.CreateElement("item");
                        fieldAttribute = replyDoc.CreateAttribute("name");
                        fieldAttribute.Value = fieldName;
                        fieldItem.Attributes.Append(fieldAttribute);
                        fieldAttribute = replyDoc.CreateAttribute("id");
                        fieldAttribute.Value = field.FieldID.ToString();
                        fieldItem.Attributes.Append(fieldAttribute);
                        // snew asks for QuoteFields.latest in the extra list and its masked ID in
                        // the main list, and adds two fixed translate items. The name/id item
                        // built above is not appended for snew.
                        if (fieldName == "snew")
                        {
                            extraFields.Add(QuoteFields.latest);
                            arrEx.Add(new QuoteField(
                                field.FieldID & 0xFFFF8FFF, "", FieldDataType.FLOAT64, TradeClass.Simple));
                            //增加处理新开的
                            XmlNode newnode = replyDoc.CreateElement("item");
                            XmlAttribute itemAttribute = replyDoc.CreateAttribute("name");
                            itemAttribute.Value = "new";
                            newnode.Attributes.Append(itemAttribute);
                            itemAttribute = replyDoc.CreateAttribute("id");
                            itemAttribute.Value = "20490";
                            newnode.Attributes.Append(itemAttribute);

                            translateTableNode.AppendChild(newnode);

                            newnode = replyDoc.CreateElement("item");
                            itemAttribute = replyDoc.CreateAttribute("name");
                            itemAttribute.Value = "DATETIME";
                            newnode.Attributes.Append(itemAttribute);
                            itemAttribute = replyDoc.CreateAttribute("id");
                            itemAttribute.Value = "12289";
                            newnode.Attributes.Append(itemAttribute);

                            translateTableNode.AppendChild(newnode);
                        }
                        else
                        {
                            // zhangdiefu still has its field requested; only its translate item is
                            // left to the template.
                            if (fieldName != "zhangdiefu")
                            {
                                translateTableNode.AppendChild(fieldItem);
                            }

                            var fieldId = 0u;
                            // The mask clears bits 12 to 14 of the field ID and keeps all others,
                            // e.g. 0x7123 & 0xFFFF8FFF = 0x0123. The same masked ID goes into both
                            // lists.
                            fieldId = field.FieldID & 0xFFFF8FFF;
                            arrEx.Add(new QuoteField(
                                fieldId, "", FieldDataType.FLOAT64, TradeClass.Simple));
                            extraFields.Add(
                                new QuoteField(fieldId, "", FieldDataType.FLOAT64, TradeClass.Simple));
                        }
                    }
                }

                // date_time is always requested in the main list but joins the extra list only for
                // period "8192"; security_name closes the main list.
                arrEx.Add(
                    QuoteFields.date_time);
                if (period == "8192")
                {
                    extraFields.Add(
                        QuoteFields.date_time);
                }

                arrEx.Add(
                    QuoteFields.security_name);
                //返回的结果字段
                var usrdata = new VoyagerMainWidget.FieldRequestData
                {
                    fields = arrEx,
                    xml_doc = replyDoc,
                    period_str = period,
                    ex_fields = extraFields
                };
                var replyData = new SearchLikeSecurityReplyData(sec_list);

                await handle_hq_xml_from_xiadan(usrdata, replyData);
                break;
            // Items are read from push_data_root/add_stockcode/item whichever condition selected
            // this branch, the eventkey or the node itself.
            case CopyDataHqDataXmlType.registor_codes:
                var addItems = root_node.SelectNodes("push_data_root/add_stockcode/item");
                var addSecurities = await TradeProtocolHelper.GetSecuritiesFromXml(addItems);
                var addReply = new SearchLikeSecurityReplyData(addSecurities);
                handle_registor_code(addReply);
                break;
            case CopyDataHqDataXmlType.unregistor_codes:
                var delItems = root_node.SelectNodes("push_data_root/del_stockcode/item");
                var delSecurities = await TradeProtocolHelper.GetSecuritiesFromXml(delItems);
                var delReply = new SearchLikeSecurityReplyData(delSecurities);
                handle_unregistor_code(delReply);
                break;
            default:
                break;
        }
		
	}

	/// <summary>
	/// Removes each listed security that is registered. Every successful removal stops and clears
	/// all push jobs and, if registrations remain, subscribes the full list again. Removing three
	/// registered codes therefore rebuilds the subscription three times, and removing the last one
	/// leaves no subscription.
	/// </summary>
	void handle_unregistor_code(SearchLikeSecurityReplyData reply_data)
	{
		var tmp_sec = reply_data.securities;
		if (tmp_sec != null && tmp_sec.Count > 0)
		{
			foreach (var e in tmp_sec)
			{
				var removed = false;
				lock (trade_registor_lock)
				{
					if (trade_registor_securities.Contains(e))
					{
						trade_registor_securities.Remove(e);
						removed = true;

					}
				}

				if (removed)
				{
					if (push_jobs == null)
					{
					}
					else
					{
						push_jobs.Stop();
					}

					push_jobs?.Clear();
					if (trade_registor_securities.Count > 0)
					{
						do_subscript();

					}
				}
			}

		}
	}

	/// <summary>
	/// Adds a fixed security to the requested list before querying. With period "8192", the extra
	/// fields go to request_data_next and the method returns; otherwise a realtime snapshot of the
	/// main fields fills the prepared reply XML.
	/// </summary>
	private async Task handle_hq_xml_from_xiadan(VoyagerMainWidget.FieldRequestData user_data, SearchLikeSecurityReplyData reply_data)
	{
		var securities = reply_data.securities;
		securities.Add(new Security("USHI", "1A0001"));

		if (securities != null && securities.Count > 0)
		{
			//是分钟k线订阅
			if (user_data.period_str == "8192")
			{
				await TradeProtocolHelper.request_data_next(securities, 0, user_data.ex_fields, user_data,
					user_data, user_data.period_str, false);
				return;

			}

			var realtimeResponses = await NewProtocol.DataCenter.RequestRealtimeV2(
				securities, user_data.fields);
			var realtimeData = new RealtimeReplyData(
				realtimeResponses, user_data.fields);
			realtimeResponses.Reset();
			handl_realtime_data_from_xml(user_data.xml_doc, realtimeData, user_data.period_str);
		}
	}

	private void handl_realtime_data_from_xml(XmlDocument xm, RealtimeReplyData realtimeData, string period)
	{
		// Passes false as the helper's last argument, matching the request_data_next call on the
		// other path.
		TradeProtocolHelper.handle_request_HQ_securities_realtime(xm, realtimeData, period, false);
	}

	/// <summary>
	/// Adds each security not yet registered, using Security equality through Contains. The
	/// subscription is rebuilt once at the end if anything was added, so a list of codes that are
	/// all already registered changes nothing.
	/// </summary>
	void handle_registor_code(SearchLikeSecurityReplyData reply_data)
	{
		var tmp_sec = reply_data.securities;
		if (tmp_sec != null && tmp_sec.Count > 0)
		{
			var change = false;
			foreach (var e in tmp_sec)
			{
				lock (trade_registor_lock)
				{
					if (!trade_registor_securities.Contains(e))
					{
						trade_registor_securities.Add(e);
						change = true;
					}
				}
			}

			if (change)
			{
				do_subscript();
			}
		}
	}

	/// <summary>
	/// Stops and clears the existing jobs, then subscribes the full registered snapshot with
	/// trade_registor_fields. The subscription therefore covers every registered security, not only
	/// new ones, and each returned job is wired to DoPush.
	/// </summary>
	private void do_subscript()
	{
		if (push_jobs == null)
		{
		}
		else
		{
			push_jobs.Stop();
		}

		push_jobs?.Clear();
		var jobs = NewProtocol.DataCenter.SubscribeRealtimeV2(SnapshotRegisteredSecurities(), trade_registor_fields);
		foreach (var job in jobs)
		{
			push_jobs.Add(job);
			job.Pushed += DoPush;
		}
	}

	/// <summary>
	/// The response is cast with as, so a response that is not a DataResponseV2 is passed on as
	/// null.
	/// </summary>
	private void DoPush(
		DataPushJob pushJob,
		DataResponse rsp_v2)
	{
		var ret = new GenericSubscribePushData(rsp_v2 as DataResponseV2);
		notify_trade_code_changed(ret);
	}

	/// <summary>
	/// Filters pushed rows down to registered securities and sends their codes to the first Xiadan
	/// window as notify_stockcode XML. Rows whose full_code throws while building a Security are
	/// skipped, and when no row matches, nothing is sent.
	/// </summary>
	void notify_trade_code_changed(GenericSubscribePushData reply)
	{
		var changed_sec = new List<Security>();
		foreach (var each in reply.data)
		{
			try
			{
				var s = new Security(each[QuoteFields.full_code].ValueAsString());
				lock (trade_registor_lock)
				{
					if (trade_registor_securities.IndexOf(s) >= 0)
					{
						changed_sec.Add(s);
					}
				}
			}
			catch
			{
			}
		}

		if (changed_sec.Count > 0)
		{
			var str_head = reply_hq_notify_code_change;
			var doc = new XmlDocument();
			doc.LoadXml(str_head);

			var stock_node = doc.SelectSingleNode("reply/notify_stockcode");
			foreach (var s in changed_sec)
			{
				var item_node = doc.CreateElement("item");
				stock_node.AppendChild(item_node);

				var market_node = doc.CreateElement("market");
				// Markets are written as the parent old ID, matching the stock list in the
				// RequestHq reply.
				market_node.InnerText = s.Market.ParentOldId.ToString();
				item_node.AppendChild(market_node);

				var code_node = doc.CreateElement("stockcode");
				code_node.InnerText = s.Code.ToString();
				item_node.AppendChild(code_node);
			}

			var send_data = doc.InnerXml;
			var hwnd = (IntPtr)XiaDanHelper.GetFirstHandle("Xiadan");

			// When the Xiadan handle is no longer a window, all registrations are cleared and push
			// jobs stopped, so pushes end until a new registration arrives.
			if (!WinApi.IsWindow(hwnd))
			{
				lock (trade_registor_lock)
				{
					trade_registor_securities.Clear();
				}
				if (push_jobs == null)
				{
				}
				else
				{
					push_jobs.Stop();
				}

				if (push_jobs == null)
				{
				}
				else
				{
					push_jobs.Clear();
				}
			}

			IpcHelpers.SendCopyXmlData(
				TradeCopyDataReceiver.Current.MainWindowHandle, hwnd, send_data, send_data.Length);
		}
	}

	/// <summary>
	/// Fixed answer to is_support_wnd_ontop, sent back unchanged.
	/// </summary>
	private readonly string reply_is_support_wnd_ontop =
		"<?xml version=\"1.0\" encoding=\"GB2312\"?> <reply><request><cmd>is_support_wnd_ontop</cmd></request><support_wnd_ontop>1</support_wnd_ontop></reply>";

	/// <summary>
	/// Skeleton for keyboard lookup replies: the inner market_stock_info echoes the request, and
	/// the outer one receives the stock rows.
	/// </summary>
	private readonly string reply_hq_market_stock_info_head =
		"<?xml version=\"1.0\" encoding=\"GB2312\"?><reply><request><market_stock_info /></request><market_stock_info></market_stock_info></reply>";

	/// <summary>
	/// Skeleton for push notifications; item elements with market and stockcode are appended under
	/// notify_stockcode.
	/// </summary>
	private readonly string reply_hq_notify_code_change =
		"<?xml version=\"1.0\" encoding=\"GB2312\"?><reply><notify_stockcode></notify_stockcode></reply>";
	/// <summary>
	/// Registered codes and push jobs are static and shared by every handler instance. The list is
	/// guarded by trade_registor_lock, as it is read and changed from both push callbacks and request handling.
	/// </summary>
	private static List<Security> trade_registor_securities = new List<Security>();
	/// <summary>
	/// Guards trade_registor_securities only; push_jobs is a ConcurrentBag and is handled outside
	/// this lock.
	/// </summary>
	private static readonly object trade_registor_lock = new object();

	/// <summary>
	/// Copies the list under the lock, so callers can enumerate it without holding the lock while
	/// other threads register or remove codes.
	/// </summary>
	private static List<Security> SnapshotRegisteredSecurities()
	{
		lock (trade_registor_lock)
		{
			return new List<Security>(trade_registor_securities);
		}
	}
	/// <summary>
	/// Jobs of the current subscription. do_subscript and the removal paths stop and clear them
	/// before replacing them or ending pushes.
	/// </summary>
	private static ConcurrentBag<DataPushJob> push_jobs = new ConcurrentBag<DataPushJob>();

	/// <summary>
	/// The 44 fields pushed for each registered security: latest, open, transaction amount and
	/// volume, then ten levels of bid and ask prices and counts.
	/// </summary>
	private static List<QuoteField> trade_registor_fields = new List<QuoteField>() {
		QuoteFields.latest,
		QuoteFields.open,
		QuoteFields.transaction_amount,
		QuoteFields.transaction_volume,
		QuoteFields.bid_price_1,
		QuoteFields.ask_price_1,
		QuoteFields.bid_price_2,
		QuoteFields.ask_price_2,
		QuoteFields.bid_price_3,
		QuoteFields.ask_price_3,
		QuoteFields.bid_price_4,
		QuoteFields.ask_price_4,
		QuoteFields.bid_price_5,
		QuoteFields.ask_price_5,
		QuoteFields.bid_price_6,
		QuoteFields.ask_price_6,
		QuoteFields.bid_price_7,
		QuoteFields.ask_price_7,
		QuoteFields.bid_price_8,
		QuoteFields.ask_price_8,
		QuoteFields.bid_price_9,
		QuoteFields.ask_price_9,
		QuoteFields.bid_price_10,
		QuoteFields.ask_price_10,
		QuoteFields.bid_count_1,
		QuoteFields.ask_count_1,
		QuoteFields.bid_count_2,
		QuoteFields.ask_count_2,
		QuoteFields.bid_count_3,
		QuoteFields.ask_count_3,
		QuoteFields.bid_count_4,
		QuoteFields.ask_count_4,
		QuoteFields.bid_count_5,
		QuoteFields.ask_count_5,
		QuoteFields.bid_count_6,
		QuoteFields.ask_count_6,
		QuoteFields.bid_count_7,
		QuoteFields.ask_count_7,
		QuoteFields.bid_count_8,
		QuoteFields.ask_count_8,
		QuoteFields.bid_count_9,
		QuoteFields.ask_count_9,
		QuoteFields.bid_count_10,
		QuoteFields.ask_count_10
		};

	/// <summary>
	/// One-minute limit on waiting for the BS-point semaphore. It is declared last, but it is read
	/// only inside methods, after the static fields are initialized.
	/// </summary>
	private static readonly TimeSpan BsPointProtocolTimeout = TimeSpan.FromMinutes(1);
}
