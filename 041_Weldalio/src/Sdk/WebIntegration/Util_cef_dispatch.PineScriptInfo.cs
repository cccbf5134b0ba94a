/*
 * Entry points that web pages in the embedded browser call, each reading its string arguments out
 * of the dynamic dic through cefWebCenter.instance.getStringProperty. The two opening methods run
 * their work synchronously on the WPF UI thread and send nothing back. The two script methods
 * queue their work on that thread and answer the page later through CallSuccess or CallError,
 * passing the same dic.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;

using Weldalio.ContextImpl;
using Weldalio.Sdk.Common;
using Weldalio.Util;

namespace Weldalio.Sdk.WebIntegration
{
    internal partial class Util_cef_dispatch : base_cef_dispatch
    {
        /// <summary>
        /// 打开用户提问业务
        /// </summary>
        public void OpenQuestionDlg(dynamic dic = null)
        {
            // The url is read on the caller's thread before switching to the UI thread, and is
            // passed on without any emptiness check.
            dynamic url = cefWebCenter.instance.getStringProperty(dic, "url");
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                MiniApp.AppWindowShow(typeof(MiniApp), MinAppType.IWenCaiWebTab, string.Empty, url); 
            });
        }

        public void openAimeHelp(dynamic dic = null)
        {
            dynamic question = cefWebCenter.instance.getStringProperty(dic, "question");
            // A null or empty question does nothing at all, and the page gets no error.
            if (!string.IsNullOrEmpty(question))
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    // If the context or the sidebar interface is unavailable, the request is
                    // silently dropped.
                    var hctx = WeldalioContextHelper.WeldalioContext;
                    if (hctx != null)
                    {
                        var iqLeftCommander = hctx.GetInterface<Weldalio.Context.ILeftSideBarCommand>();
                        if (iqLeftCommander != null)
                        {
                            iqLeftCommander.OpenAimeWithQuestion(question);
                        }
                    }
                });
            }
        }


        public void getPineScriptInfo(dynamic dic = null)
        {
            // BeginInvoke returns at once, so the result reaches the page only through the later
            // callback.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                dynamic scriptId = cefWebCenter.instance.getStringProperty(dic, "scriptId");
                if (!string.IsNullOrEmpty(scriptId))
                {
                    Weldalio.Context.IPineScript script = Singleton<PineScriptManagerImpl>.GetInstance().GetScriptByID(scriptId);
                    if (script == null)
                    {
                        cefWebCenter.CallError(dic, "script not exist");
                    }
                    else
                    {
                        // Every value is a string, so ShowCode becomes "True" or "False"; the type
                        // check ignores case, e.g. Type "PATTERN" gives "False".
                        string scriptInfo = JsonSerializer.Serialize(new Dictionary<string, string>
                        {
                            ["ID"] = script.ID,
                            ["Name"] = DisplayUtils.ProcessIndexNameForDisplay(script.Name),
                            ["Description"] = script.Description,
                            ["Type"] = script.Type,
                            ["Owner"] = script.Owner,
                            ["ScriptSource"] = script.ScriptSourceCode,
                            ["ShowCode"] = (script.Type.ToLower() != "Pattern".ToLower()).ToString()
                        });
                        cefWebCenter.CallSuccess(dic, scriptInfo);
                    }
                }
                else
                {
                    cefWebCenter.CallError(dic, "scriptId is empty");
                }
            }));
        }

        public void getPineScriptNewId(dynamic dic = null)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Every call creates a new script with default parameters and returns only its ID.
                var script = Singleton<PineScriptManagerImpl>.GetInstance().CreateScript(new PineScriptParam());
                if (script != null)
                {
                    cefWebCenter.CallSuccess(dic, script.ID);
                }
                else
                {
                    // A failed creation is reported with an empty error message.
                    cefWebCenter.CallError(dic, "");
                }
            }));
        }
    }
}
