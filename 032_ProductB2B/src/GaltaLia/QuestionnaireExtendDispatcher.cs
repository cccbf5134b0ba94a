/*
 * Script dispatcher registered under the name Questionnaire for a browser page. Its constructor
 * reads a saved flag and, when the flag equals "True", runs the page's hasApply() script once the
 * page loads. ApplySuccess saves that flag, so dispatchers built afterwards report the earlier
 * application to the page.
 */
using System;
using CefSharp;
using Weldalio.Sdk.WebIntegration;
using CefSharp.Event;
using Weldalio.Core;
using Weldalio.Sdk;
using CefSharp.Callback;
using Weldalio.Core.Protocols;
using System.Windows;

namespace Product.B2B.GaltaLia
{
    public class QuestionnaireExtendDispatcher : base_cef_dispatch
    {
        public override string name => "Questionnaire";

        public QuestionnaireExtendDispatcher(CefWinformBrowser webbrowser)
         : base(webbrowser)
        {
            try
            {
                var value = personal_center.instance.GetValue("function_set/huk_level2_questionnaire");
                if (!string.IsNullOrEmpty(value))
                {
                    // true.ToString() is "True" and the comparison is case-sensitive, so only that
                    // exact stored text triggers the script.
                    if (value == true.ToString())
                    {
                        webbrowser.webBrowser?.ExecuteScriptAsyncWhenPageLoaded("hasApply()", false);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("QuestionnaireExtendDispatcher Error " + ex.ToString(), true);
            }
        }

        public void ApplySuccess()
        {
            personal_center.instance.SetValue("function_set/huk_level2_questionnaire", true.ToString(), true);
        }
    }
}
