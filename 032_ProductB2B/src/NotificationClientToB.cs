/*
 * Bridges the B2B notification server to the shared notification manager: an HTTP client fetches
 * message types, detail content and read marks, and a TCP client delivers push packets.
 * SetTCPServer runs startup in order: it replaces any previous TCP client, gives the push user id
 * to the HTTP client, registers message types through NotificationManagerToB, and only then
 * connects. Incoming packets go from BodyReplyCallBack through parsing into NotifyData items,
 * which are raised on the WPF dispatcher. BeforeOpenMessage refreshes a stored item from the
 * server before it is shown, and Close logs out and drops the TCP client.
 */
using Weldalio.Core.Helpers;
using Weldalio.Sdk;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Product.B2B {
/// <summary>
/// 客户端与服务端交换数据定义
/// </summary>
class NotificationClientToB: INotificationClient {
		/// <summary>
		/// Static and shared by every instance; GetNotificationSettingTypes returns this same list
		/// object, so changes made through it are seen everywhere.
		/// </summary>
		static public List<int> NotificationTypeList { get; } = new List<int>();
		//HTTP通讯器
		IHttpNotify HttpNotifyClient { get; }
		/// <summary>
		/// 服务器地址
		/// </summary>
		string HTTPServerAddress { get; }
		public bool EnableHttps { get { return false; } }
		/// <summary>
		/// 构造
		/// 设置服务端地址
		/// </summary>
		public NotificationClientToB(string serverAddress) {
				// A null address is stored as an empty string, but the HTTP client below receives
				// the argument unchanged.
				HTTPServerAddress = serverAddress == null ? "" : serverAddress;
				if(B2BProduct.Config.EnableSafetyNofificationCenter) {
						HttpNotifyClient = new HttpNotifySafety(serverAddress);
				} else {
						HttpNotifyClient = new HttpNotifyNormal(serverAddress);
				}
		}

		#region 第一步：获取消息详情内容

		/// <summary>
		/// Registers message types from the server; when the server returns nothing, types cached
		/// from an earlier run are restored instead. On any exception only the fallback unknown
		/// type is registered and the error is logged, so pushes still map to some type.
		/// </summary>
		public async Task getMessageType() {
				try {

						var messageTypeResult = await HttpNotifyClient.GetInfoList();
						if(messageTypeResult.IsNullOrEmpty()) {
								//无消息类型
								NotificationManagerToB.Instance.RegistOldNotificationType();
								return;
						}
						var messageType = JsonParser.Instanse.DeserializeToStr<MessageTypeData>(messageTypeResult);
						var dataList = messageType.Data;
						//获取消息详情信息
						var forumTypes = HttpClientUtility.NpmGetForumData(dataList);
						// The icon base keeps only scheme and authority, so any path in the server
						// address is dropped and relative icon paths are appended to the root. An
						// empty address makes Uri throw, which lands in the catch.
						var uri = new Uri(HTTPServerAddress);
						var svrUrl = uri.Scheme + "://" + uri.Authority + "/";
						var imgList = new List<KeyValuePair<string, string>>();
						foreach(var item in forumTypes) {
								var fname = "";
								//处理消息图标
								if(!string.IsNullOrEmpty(item.Path)) {
										// Each icon is cached under its file name alone, so two
										// paths ending in the same file name share one local file;
										// the type is registered with this local path before the
										// download starts.
										fname = OperationInfoHelper.ImgCacheFloder + Path.GetFileName(item.Path);
										if(item.Path.StartsWith("http"))
												imgList.Add(new KeyValuePair<string, string>(item.Path, fname));
										else
												imgList.Add(new KeyValuePair<string, string>(svrUrl + item.Path, fname));

								}
								NotificationManagerToB.Instance.RegistNotificationType(item.FId, item.FName, fname);
						}
						// The remaining steps run in this order: ensure the unknown type exists,
						// move stored items whose type id changed (this reads the previous run's
						// cache), overwrite the cache with the new map, then drop groups that have
						// no registered type.
						NotificationManagerToB.Instance.RegistUnknowNotificationType();
						//进行数据转换
						NotificationManagerToB.Instance.TransformationNotificationType();
						NotificationManagerToB.Instance.SaveTypeInfo();
						NotificationManagerToB.Instance.ClearNotificationTypeData();
						//download image
						Utility.Instance.donwnloadImgsAsync(imgList);
				} catch(Exception ex) {
						NotificationManagerToB.Instance.RegistUnknowNotificationType();
						Weldalio.Core.Protocols.Logger.Error("设置B2B消息类型失败：" + ex.ToString(), true);
				}
		}

		/// <summary>
		/// Returns the raw JSON text of the response's "data" property, or null on an empty
		/// response; a missing "data" property throws KeyNotFoundException to the caller.
		/// </summary>
		public async Task<string> getMessageDetailContent(string msgid) {
				var messageTypeResult = await HttpNotifyClient.GetMessageContent(msgid);
				if(messageTypeResult.IsNullOrEmpty()) return null;
				using var doc = JsonDocument.Parse(messageTypeResult);
				var dataElement = doc.RootElement.GetProperty("data");
				return dataElement.ToString();
		}

		/// <summary>
		/// 设置消息已读
		/// </summary>
		/// <param name="msgids"></param>
		void setMsgsRead(List<string> msgids) {
				// Starts the request and returns without waiting for it.
				postMsgsRead(msgids);
		}

		async public Task postMsgsRead(List<string> msgids) {
				await HttpNotifyClient.SetMessageRead(msgids);
		}

		#endregion

		#region Tcp通讯部分
		/// <summary>
		/// Current push connection; null until SetTCPServer runs and again after Close, and the
		/// query methods below check for that.
		/// </summary>
		TcpClientToB tcp { get; set; }
		List<ServerInfo> serverInfos { get; set; }

		/// <summary>
		/// 设置TCP服务器信息——开始通讯（每重新设置一次，启动一次通讯）
		/// </summary>
		/// <param name="infos"></param>
		public async Task SetTCPServer(List<ServerInfo> infos) {
				serverInfos = infos;
				// The old client's packet handler is detached before logout, so its packets no
				// longer reach BodyReplyCallBack.
				if(tcp != null) {
						tcp.BodyReplay -= BodyReplyCallBack;
						tcp.Logout();
				}
				tcp = new TcpClientToB(serverInfos);
				tcp.BodyReplay += BodyReplyCallBack;
				tcp.Connected += () => RaiseOnUi(Onlined);
				tcp.Disconnected += () => RaiseOnUi(Offlined);
				// The user id from the new client's push registration is given to the HTTP client
				// before the HTTP requests below.
				HttpNotifyClient.SetUserId(tcp.PushRegister.UserId);
				// Types are registered before connecting because analyNotifyData resolves each
				// push's forum id through the registered map, and anything unresolved falls back
				// to the unknown type.
				await getMessageType().ConfigureAwait(true);
				tcp.StartDoConnect(false);
		}

		/// <summary>
		///  开始通讯（每重新设置一次，启动一次通讯）
		/// </summary>
		/// <param name="infos"></param>
		/// <param name="lab"></param>
		public void Start(List<ServerInfo> infos, Button lab) {
				// Null or empty lists leave the current connection untouched; the task from
				// SetTCPServer is not awaited, so Start returns while setup is still running.
				if(infos == null || infos.Count == 0) return;
				SetTCPServer(infos);
		}
		#region TCP操作
		/// <summary>Raised on the UI thread when the push connection comes up.</summary>
		public event EventHandler Onlined;
		/// <summary>Raised on the UI thread when the push connection goes down.</summary>
		public event EventHandler Offlined;

		// The TCP client calls back on socket threads; the message center's handlers touch its window.
		private void RaiseOnUi(EventHandler handler) {
				// BeginInvoke queues the call without blocking the socket thread; a null handler
				// is skipped when the queued call runs.
				Application.Current.Dispatcher.BeginInvoke(new Action(() => handler?.Invoke(this, EventArgs.Empty)));
		}

		/// <summary>
		/// 获取当前所用Server信息
		/// </summary>
		/// <returns>ServerInfo</returns>
		public ServerInfo GetCurrentServer() {
				if(tcp == null) return default;
				return tcp.GetCurrentServer();
		}

		/// <summary>
		/// 获取服务器列表
		/// </summary>
		/// <returns>List<ServerInfo></returns>
		public List<ServerInfo> GetServerInfos() {
				if(tcp == null) return new List<ServerInfo>();
				return tcp.GetServerInfos();
		}

		/// <summary>
		/// 网络：切换服务器
		/// </summary>
		/// <param name="info"></param>
		public void SwitchServer(ServerInfo info) {
				if(tcp != null) {
						tcp.SwitchServer(info);
				}
		}
		#endregion



		/// <summary>
		/// TCP包响应方法
		/// </summary>
		/// <param name="data"></param>
		public void SendReply(Weldalio.Context.Misc.INotifyData data) {
				// Only items with a real push id that are still unread are reported, so later
				// calls for the same item do nothing; the read flag is set and saved locally
				// without waiting for the server.
				if(!data.IsDefaultPushId && !data.IsRead) {
						setMsgsRead(new List<string>() { data.PushId });
						data.IsRead = true;
						NotificationManager.Current.SaveItemDataByPusgId(data);
				}
		}

		/// <summary>
		/// 处理推送消息
		/// </summary>
		/// <param name="mesageContext"></param>
		private void ProcessPushMessage(string mesageContext) {
				// A payload that fails to deserialize is logged and treated as an empty batch, so
				// nothing is raised.
				List<PushMessageReceive> messages;
				try {
						messages = JsonParser.Instanse.DeserializeToStr<List<PushMessageReceive>>(mesageContext);
				} catch(Exception ex) {
						Weldalio.Core.Protocols.Logger.Error("ProcessPushMessage DeserializeObject " + mesageContext + " Error " + ex.ToString(), true);
						messages = new List<PushMessageReceive>();
				}
				// All items are converted before any is raised; an exception while converting one
				// item stops the whole batch, and BodyReplyCallBack logs it.
				foreach(var item in MessageReceiveToNotifyDataList(messages)) {
						InvokeNotifyData(item);
				}
		}

		private void InvokeNotifyData(NotifyData item) {
				Application.Current.Dispatcher.BeginInvoke(new Action(() => {
						NotificationManager.NotifyIncomeFirst?.Invoke(this, new NotifyIncomeArgs { data = item, IsPopu = item.IsPopu });
				}));
		}

		private List<NotifyData> MessageReceiveToNotifyDataList(List<PushMessageReceive> receives) {
				List<NotifyData> result = new List<NotifyData>();
				foreach(var item in receives) {
						// Single quotes become double quotes so the text parses as JSON; this also
						// changes any single quote inside string values.
						var messageContent = item.content.Replace("'", "\"");
						var pushMessageReceiveContent = JsonParser.Instanse.DeserializeToStr<PushMessageReceiveContent>(messageContent);
						var messageData = analyNotifyData(pushMessageReceiveContent, item);
						result.Add(messageData);
				}
				return result;
		}

		private NotifyData analyNotifyData(PushMessageReceiveContent content, PushMessageReceive item) {

				// Forum ids that do not resolve to a registered type key are filed under
				// UnknowMessageId.
				var notifyType = NotificationManagerToB.Instance.GetNotificationType(content.forum);
				if(!NotificationTypeManager.Instance.KeyList.Contains(notifyType)) {
						notifyType = NotificationManagerToB.UnknowMessageId;
				}
				bool IsJump = true;
				var express = content.express;                                      //t表示不需要跳转
				// Only the text before the first colon is checked, case-insensitively: "T:abc" or
				// "t" turn jumping off, while "abc:t" leaves it on.
				if(!string.IsNullOrWhiteSpace(express) && express.Split(':')[0].Equals("t", StringComparison.CurrentCultureIgnoreCase)) {
						IsJump = false;
				}
				// createTime is divided by 1000 before conversion, so 5000 becomes "5"; a null
				// intro or express is stored as an empty string.
				var notityData = new NotifyData(notifyType, content.title, content.intro == null ? "" : content.intro, getNotifyContent(content), NotificationManager.TimeSpanToDateTime(Convert.ToString(content.createTime / 1000)).ToString(), item.msgId, "", "", content.cv, content.express == null ? "" : content.express, IsJump);



				return notityData;
		}

		private string getNotifyContent(PushMessageReceiveContent data) {

				// Content whose cv is "pt" is rewritten as HTML against the server address; any
				// other cv keeps the raw content.
				var content = data.content;

				//获得HTML格式
				if(data.cv.Equals("pt")) {
						content = HttpClientUtility.ChangeHtmlContent(data, HTTPServerAddress);
				}

				return content;

		}

		/// <summary>
		/// TCP推送
		/// 回调方法：处理推送消息
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BodyReplyCallBack(object sender, ReplyEventArgs e) {
				try {
						// Bytes 2–3 hold the body type as UTF-8, the payload starts at byte 4, and
						// the last two bytes are left out; for a 20-byte packet the payload is
						// bytes 4 to 17. Packets too short for this layout throw and are logged
						// below.
						var bodyTypeData = System.Text.Encoding.UTF8.GetString(e.data, 2, 2);
						if(bodyTypeData == NotificationService.PUSH_BODY_TYPE_PM) {
								var data = System.Text.Encoding.UTF8.GetString(e.data, 4, e.data.Length - 6);
								ProcessPushMessage(data);//推送消息处理
						} else {
								Weldalio.Core.Protocols.Logger.Warning("Unknow push", true);
						}
				} catch(Exception ex) {
						Weldalio.Core.Protocols.Logger.Error("BodyReplyCallBack Error " + ex.ToString(), true);
				}
		}

		public List<int> GetNotificationSettingTypes() {
				return NotificationTypeList;
		}

		#endregion

		#region NotificationWindow交互操作接口



		/// <summary>
		/// 用于更新消息详情信息，如更改title、message等
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public async Task BeforeOpenMessage(Weldalio.Context.Misc.INotifyData data) {
				// Refreshes the title, intro and body link from the server's detail content, saves
				// the item, and re-raises it only when the title or intro changed; errors,
				// including a failed request, are logged.
				try {

						if(data == null || data.IsDefaultPushId) return;
						var isModifyTitleOrMessage = false;
						var messageContent = await getMessageDetailContent(data.PushId);
						if(messageContent != null) {
								var pushMessageReceiveContent = JsonParser.Instanse.DeserializeToStr<PushMessageReceiveContent>(messageContent.ToString());

								if(data.Title != pushMessageReceiveContent.title) {
										isModifyTitleOrMessage = true;
										data.Title = pushMessageReceiveContent.title == null ? "" : pushMessageReceiveContent.title;
								}

								if(data.Message != pushMessageReceiveContent.intro) {
										isModifyTitleOrMessage = true;
										data.Message = pushMessageReceiveContent.intro == null ? "" : pushMessageReceiveContent.intro;
								}
								// A non-empty share URL replaces the body and makes the item plain
								// text; otherwise Expand1 takes the format marker, and Url holds
								// converted HTML or raw content depending on the item's existing
								// rich-text flag.
								if(!string.IsNullOrEmpty(pushMessageReceiveContent.shareurl)) {
										data.Url = pushMessageReceiveContent.shareurl;
										data.IsRichText = false;
								} else {
										data.Expand1 = pushMessageReceiveContent.cv;
										if(data.IsRichText) {
												data.Url = HttpClientUtility.ChangeHtmlContent(pushMessageReceiveContent, HTTPServerAddress);
										} else {
												data.Url = pushMessageReceiveContent.content;
										}
								}
								NotificationManager.Current.SaveItemDataByPusgId(data);
						}

						if(isModifyTitleOrMessage) {
								// Queued at ApplicationIdle priority with IsPopu false, so the
								// refreshed item is raised after pending UI work.
								Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => {
										NotificationManager.NotifyIncomeSecond?.Invoke(this, new NotifyIncomeArgs { data = data as NotifyData, IsPopu = false });
								}));
						}
				} catch(Exception ex) {
						Weldalio.Core.Protocols.Logger.Error("BeforeOpenMessage Error " + ex.ToString(), true);
				}

		}

		/// <summary>
		/// 推出登录
		/// </summary>
		public void Close() {
				//关闭tcp
				if(tcp != null) {
						// After logout the client is dropped, so the query methods return empty
						// results and SetTCPServer can start a new connection.
						tcp.Logout();
						tcp = null;
				}
		}
		#endregion

}
};
