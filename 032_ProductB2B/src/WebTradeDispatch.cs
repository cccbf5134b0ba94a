/*
 * Bridges a CefSharp-hosted trading page to the desktop client, with each public method serving
 * one page request. Arguments come through the "cefparams" array property of objParams, usually as
 * its first element's first item. Replies go back through the page's "success" or "error"
 * callbacks via the two private helpers. Records read by get and auth and written by set live in
 * BlazerService.Instance.TradeRecordData. Window changes and navigation are marshalled onto WPF
 * dispatchers because they touch UI objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CefSharp;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.WebIntegration;
using ZenveFen.NET.SDK;
using Google.Protobuf;
using Base;
using CefApi;
using PageNames = Weldalio.Context.Misc.PageNames;
using Weldalio.Core.Auth.V1;
using System.Text.Json;
using System.Windows;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using static Weldalio.Sdk.NewProtocol;
using Weldalio.UI.Controls;
using System.Windows.Input;

namespace Product.B2B
{
    public class WebTradeDispatch : base_cef_dispatch
    {
        public override string name
        {
            get { return "Blazer"; }
        }

        public override bool isAsync
        {
            get { return false; }
        }

        public WebTradeDispatch(CefWinformBrowser webbrowser)
            : base(webbrowser)
        {
        }

        /// <summary>
        /// Forwards a JSON request taken from cefparams[0][0] to BlazerService and returns the
        /// reply text to the page. This is async void and the callback helpers are not awaited, so
        /// the method gives the caller no task to wait on.
        /// </summary>
        public async void transfer(object objParams = null)
        {
            var paramsList = cefWebCenter.instance.getArrayProperty(objParams, "cefparams")
                as List<object>;

            if (paramsList == null || paramsList.Count == 0)
            {
                return;
            }

            var request = paramsList[0] as List<object>;

            if (request == null || request.Count == 0)
            {
                return;
            }

            string requestJson = request[0].ToString();

            var respone = string.Empty;
            try
            {
                // Any exception here goes to the page as its HResult and message through the error
                // callback, and the success callback is skipped.
                respone = await BlazerService.Instance.CEFRequestAsync(requestJson);
            }
            catch (Exception ex)
            {
                CallJsError(objParams, ex.HResult, ex.Message);
                return;
            }

            CallJsSucess(objParams, respone);
        }


        public void auth(object objParams)
        {
            var key = TransferDataType.user_info.ToString();
            string info;
            // The lookup result is ignored, so the success callback runs even when no user_info
            // record has been stored.
            BlazerService.Instance.TradeRecordData.TryGetValue(key, out info);

            CallJsSucess(objParams, info);
        }

        /// <summary>
        /// 获取数据权限
        /// </summary>
        public void getPermission(object objParams)
        {
            // Each market flag is valid only when the current passport has that level: CN for
            // level 2, HK for Hong Kong level 2, US for US realtime VIP. The object is serialized
            // to JSON for the page.
            var item = new PremissionData
            {
                CN = CurrentToken.AuthPassport.IsLevel2() ? CefApi.PremissionType.valid : CefApi.PremissionType.invalid,
                HK = CurrentToken.AuthPassport.IsHongkongLevel2() ? CefApi.PremissionType.valid : CefApi.PremissionType.invalid,
                US = CurrentToken.AuthPassport.IsUSARealtimeVip() ? CefApi.PremissionType.valid : CefApi.PremissionType.invalid,
            };

            var res = JsonSerializer.Serialize(item);

            CallJsSucess(objParams, res ?? "");
        }

        /// <summary>
        /// Expects cefparams[0][0] to be a dictionary, and returns silently if any level is missing
        /// or of the wrong type.
        /// </summary>
        public void setWindowInfo(object objParams)
        {
            var paramsList = cefWebCenter.instance.getArrayProperty(objParams, "cefparams")
                as List<object>;
            if (paramsList == null || paramsList.Count == 0)
            {
                return;
            }

            var request = paramsList[0] as List<object>;
            if (request == null || request.Count == 0)
            {
                return;
            }

            var param = request[0] as IDictionary<string, Object>;
            if (param == null)
            {
                return;
            }

            var parent = m_CefWinformBrowser.Parent;

            if (parent is WeldalioWindow parentWeldalioWindow)
            {
                // The parent window's properties must be set on its own UI thread, so all updates
                // run synchronously through its Dispatcher.
                parentWeldalioWindow.Dispatcher.Invoke(() =>
                {
                    // "title" is required: the dictionary indexer throws if the key is absent,
                    // before any size or topmost change is made.
                    var title = param["title"].ToString();
                    parentWeldalioWindow.Title = title;

                    parentWeldalioWindow.SetTitleContent(title);

                    double width;
                    // Width, height and topmost are optional and applied only when their text
                    // parses; for example "800" sets width 800, while "wide" leaves the width
                    // unchanged.
                    if (param.TryGetValue("width", out var widthValue)
                        && double.TryParse(widthValue?.ToString(), out width))
                    {
                        parentWeldalioWindow.Width = width;
                    }

                    double height;
                    if (param.TryGetValue("height", out var heightValue)
                        && double.TryParse(heightValue?.ToString(), out height))
                    {
                        parentWeldalioWindow.Height = height;
                    }

                    bool topmost;
                    if (param.TryGetValue("topmost", out var topmostValue)
                        && bool.TryParse(topmostValue?.ToString(), out topmost))
                    {
                        parentWeldalioWindow.Topmost = topmost;
                    }
                });
            }
        }

        public void getServers(object objParams)
        {
            TradeRemoteServers msg = new TradeRemoteServers();
            List<FunctionalServer> list = BlazerService.Instance.ParseTradeAddresses();
            msg.Servers.AddRange(list);

            // The protobuf bytes are Base64 encoded so the server list can be passed to the page
            // as a plain string.
            string key = msg.ToByteString().ToBase64();

            CallJsSucess(objParams, key);
        }

        public void get(object objParams)
        {
            var paramsList = cefWebCenter.instance.getArrayProperty(objParams, "cefparams")
                        as List<object>;
            if (paramsList == null || paramsList.Count == 0)
            {
                return;
            }

            var request = paramsList[0] as List<object>;

            if (request == null || request.Count == 0)
            {
                return;
            }

            // Reads any record by the key the page gives; the callback gets whatever TryGetValue
            // leaves in info, even when the key is missing.
            string key = request[0].ToString();
            string info;
            BlazerService.Instance.TradeRecordData.TryGetValue(key, out info);

            CallJsSucess(objParams, info);
        }

        /// <summary>
        /// Unlike get, this takes cefparams[0] directly as a JSON array and uses only its first
        /// TransferData element.
        /// </summary>
        public void set(object objParams)
        {
            var paramsList = cefWebCenter.instance.getArrayProperty(objParams, "cefparams")
                       as List<object>;
            if (objParams == null || paramsList == null || paramsList.Count == 0)
            {
                return;
            }

            string requestJson = paramsList[0].ToString();

            try
            {
                TransferData data = BlazerJsonModeBase<TransferData>.DeserializeArrayFromJson(requestJson)[0];

                // 如果是券商修改密码，则关闭当前窗口
                if (Enum.TryParse(data.Key, true, out TransferDataType result)
                    && result == TransferDataType.qs_repwd
                    && m_CefWinformBrowser.Parent is WeldalioWindow weldalioWindow)
                {
                    weldalioWindow.Dispatcher.Invoke(() => weldalioWindow.Close());
                }

                BlazerService.Instance.TradeRecordData[data.Key] = data.Value;
            }
            catch (Exception ex)
            {
                // Failures, including an empty array or bad JSON, are only logged, and the page
                // gets no callback from set.
                Logger.Error($"Blazer.set 异常：{ex.Message}", true);
            }
        }

        public void switchSecurity(object objParams)
        {
            var paramsList = cefWebCenter.instance.getArrayProperty(objParams, "cefparams")
                       as List<object>;
            if (paramsList == null || paramsList.Count == 0)
            {
                return;
            }

            var request = paramsList[0] as List<object>;

            if (request == null || request.Count == 0)
            {
                return;
            }

            var param = request[0] as IDictionary<string, Object>;
            if (param == null)
            {
                return;
            }

            // "Market" and "Code" are both required, because the indexer throws when either key is
            // absent.
            Weldalio.Core.Security sec = new Weldalio.Core.Security(param["Market"].ToString(), param["Code"].ToString());
            var result = new KeyboardElfResultCastArgs
            {
                new_security = sec,
            };
            // Switches the main widget to the quotation page, then sends the chosen security as
            // the keyboard elf result to the main window, in that order on the application's UI
            // thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(result, Application.Current.MainWindow);
            });
        }

        public void selfStocksEx(object objParams)
        {
            // Select is lazy, so the self-stock list is read only when the serializer enumerates
            // secItems. ShowCode repeats the code, and Market takes the market's OldID.
            var secItems = Weldalio.Sdk.NewProtocol.SelfStock.SelfSecuities.Select(item => new SelfStockExMode
            {
                Code = item.Code.ToString(),
                Market = item.Market.Info.OldID,
                ShowCode = item.Code.ToString(),
            });

            CallJsSucess(objParams, BlazerJsonModeBaseExtension.SerializerArrayToJson(secItems));
        }

        #region private

        /// <summary>
        /// Looks up the page's "success" callback and runs it only if it exists and is not
        /// disposed, passing the result string as its one argument.
        /// </summary>
        private async Task CallJsSucess(object objParams, string jsonParams)
        {
            var jsSuccess = cefWebCenter.instance.getCallbackProperty(objParams, "success")
                as IJavascriptCallback;
            if (jsSuccess != null && !jsSuccess.IsDisposed)
            {
                await jsSuccess?.ExecuteAsync(jsonParams);
            }
        }

        /// <summary>
        /// Calls the page's "error" callback with the HResult and message as two separate
        /// arguments, skipping it when the callback is missing or disposed.
        /// </summary>
        private async Task CallJsError(object objParams, int hResult, string message)
        {
            var jsError = cefWebCenter.instance.getCallbackProperty(objParams, "error")
               as IJavascriptCallback;
            if (jsError != null && !jsError.IsDisposed)
            {
                await jsError.ExecuteAsync(hResult, message);
            }
        }

        #endregion
    }
}
