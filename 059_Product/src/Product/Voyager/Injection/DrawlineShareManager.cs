/*
 * Supports sharing from the drawing-line tool: it checks whether the user may publish, guides the
 * user when not, opens the share editor and shows prompts. DoUserAuthRequest posts to the
 * auth-check endpoint and caches the parsed reply in _authResponse. IsShareEnabled and
 * DoUserAuthGuide read only that cache, so they reflect the last finished request, and a missing
 * reply counts as not allowed. OpenShareWebDialog loads the editor page with the given data into
 * the browser inside WebWindow. ShowPrompt comes in two forms: a timed tip above an element, or a
 * single reusable bubble beside it.
 */
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.DrawLineLib.ConfigModels;
using Weldalio.Measurablity;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Tip;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Product.Voyager.Injection
{
    /// <summary>
    /// 画线工具分享功能管理者
    /// </summary>
    partial class DrawlineShareManager : Weldalio.DataVisualization.Interface.IDrawlineShare
    {
        /// <summary>
        /// 授权检查结果
        /// </summary>
        AuthResponseModel _authResponse;

        private WeldalioWindow web_window;

        /// <summary>
        /// MakeUserAuth fills authStatus from the code; the caller's message overrides AuthMessage
        /// only when MakeUserAuth returns false and the message is non-empty, and Execute and the
        /// log line run in every case.
        /// </summary>
        private static void DoUserAuthFailed(int code, string message = "")
        {
            UserAuthStatus authStatus;
            if (!UserAuthManager.MakeUserAuth(code, out authStatus))
            {
                if (!string.IsNullOrEmpty(message))
                {
                    authStatus.AuthMessage = message;
                }
            }
            authStatus.Execute(code);
            ToolSet.Current.Logger?.Info($"DrawlineShareManager Vertify User Auth status {code} : {message}!");
        }

        /// <summary>
        /// 请求用户权限状态
        /// </summary>
        /// <returns>是否有返回有效响应</returns>
        public async System.Threading.Tasks.Task<bool> DoUserAuthRequest()
        {
            // Clearing the cache first means that while the request is pending, or after it fails,
            // IsShareEnabled returns false instead of a stale result.
            _authResponse = null;
            string response = await DrawlineUtil.DrawlineHttpCommonRequestAsync(
                Weldalio.DataVisualization.Interface.IDrawLineHttpHelper.HttpMethod.POST,
                "https://auth.example/lgt/publish/auth/api/post/publish/check", "application/json", string.Empty, string.Empty);
            // Returns false for an empty response or one that does not deserialize; true means
            // _authResponse was filled from the reply.
            return !string.IsNullOrEmpty(response) && JsonHelper.DeserializeObject(response, ref _authResponse);
        }
        /// <summary>
        /// 是否允许图片分享
        /// </summary>
        /// <returns></returns>
        public bool IsShareEnabled()
        {
            // With no cached reply, sharing is off; otherwise UserAuthManager decides from the
            // status code.
            if (_authResponse == null)
            {
                return false;
            }
            return UserAuthManager.IsUserAuthValid(_authResponse.StatusCode);
        }

        /// <summary>
        /// 画线分享引导
        /// </summary>
        public void DoUserAuthGuide()
        {
            if (_authResponse == null)
            {
                // No cached reply is reported as code -1 with no message.
                DoUserAuthFailed(-1);
                return;
            }
            // Status 0 needs no guidance; any other code is passed on with the server's message,
            // which then overrides the default text as DoUserAuthFailed allows.
            if (_authResponse.StatusCode != 0)
            {
                DoUserAuthFailed(_authResponse.StatusCode, _authResponse.StatusMessage);
            }
        }
        public void OpenShareWebDialog(string title, string data, double width = 635, double height = 470, object param = null)
        {
            // WebWindow's content must be a CefWinformBrowser, because the result of the as-cast
            // is used without a null check.
            var browser = WebWindow.Content as CefWinformBrowser;
            browser.Url = "https://drawline.example/drawline-square/pc-editor.html";
            browser.user_data = data;
            browser.isHideWindow = true;
            browser.Tag = param;
            WebWindow.SetTitleContentByKey(title);
            // A width of 0 or less gives NaN for auto sizing; the height also follows the width
            // test, so width 0 with height 470 leaves both at NaN.
            WebWindow.Width = width > 0 ? width : Double.NaN;
            WebWindow.Height = width > 0 ? height : Double.NaN;

            // Input is enabled for CEF browsers before the editor window is shown.
            CefBrowserHelper.ActiveInputEnabled = true;
            WebWindow.Show();
        }


        public void ShowPrompt(string textKey, FrameworkElement targetElement)
        {
            // The tip sits above the element with 120 and half the element's width as offsets and
            // closes after the ms3000 span; an empty key recolours the tip text with brush C2.
            var tip = TippBox.Show(textKey, "", targetElement, PlacementMode.Top, 120, targetElement.ActualWidth / 2, (int)Weldalio.Sdk.Tip.TippBoxTimeSpan.ms3000);
            if (string.IsNullOrEmpty(textKey))
                tip.m_tip_text_block.SetForegroundKey(BrushKeys.C2);
        }

        /// <summary>
        /// Only one bubble exists at a time: a new ShowPrompt closes the previous bubble before
        /// replacing it.
        /// </summary>
        private BubbleWrapper _bubblePrompt;
        public void ShowPrompt(string title, string text, FrameworkElement targetElement)
        {
            if (_bubblePrompt != null)
            {
                _bubblePrompt.Close();
            }
            _bubblePrompt = new BubbleWrapper(targetElement, null,
                PositionType.Right, PositionType.Center, true
                );
            _bubblePrompt.TimeoutValue = 3;
            // The flags are combined, so a click, a mouse-down or the mouse leaving all close the
            // bubble, besides TimeoutValue.
            _bubblePrompt.CloseType = BubbleCloseType.Click |
                                        BubbleCloseType.MouseDown |
                                        BubbleCloseType.MouseLeave;

            _bubblePrompt.ShowCloseButton = false;
            _bubblePrompt.CursorStyle = Cursors.Hand;
            // The sender is closed rather than _bubblePrompt, so a click still closes the bubble
            // it came from after a newer one has replaced the field.
            _bubblePrompt.MouseDown += (s, e) =>
            {
                (s as BubbleWrapper).Close();
            };
            _bubblePrompt.SetTitle(title);
            _bubblePrompt.SetText(text);
            _bubblePrompt.Show();
        }
    }
}
