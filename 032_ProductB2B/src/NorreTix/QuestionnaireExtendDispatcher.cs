/*
 * Browser bridge named Questionnaire that remembers whether the level-2 questionnaire was applied
 * for. ApplySuccess stores the flag in the personal center as true.ToString(). A later dispatcher
 * construction reads the flag back, and if it matches, runs hasApply() in the page once the page
 * has loaded.
 */
using CefSharp;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.WebIntegration;

namespace Product.B2B.NorreTix;

public class QuestionnaireExtendDispatcher : base_cef_dispatch
{
    public override string name => "Questionnaire";

    public QuestionnaireExtendDispatcher(CefWinformBrowser webbrowser) : base(webbrowser)
    {
        try
        {
            string value = Weldalio.Sdk.personal_center.instance.GetValue("function_set/huk_level2_questionnaire");
            if (!string.IsNullOrEmpty(value))
            {
                // Only an exact match with true.ToString() counts, so any other stored text leaves
                // the page alone.
                if (value == true.ToString())
                {
                    webbrowser.webBrowser?.ExecuteScriptAsyncWhenPageLoaded("hasApply()", false);
                }
            }
        }
        catch (System.Exception e)
        {
            // Errors from reading the setting are logged and swallowed, so the dispatcher is still
            // constructed.
            Logger.Error("QuestionnaireExtendDispatcher Error " + e.ToString(), true);
        }
    }

    public void ApplySuccess()
    {
        Weldalio.Sdk.personal_center.instance.SetValue("function_set/huk_level2_questionnaire", true.ToString(), true);
    }
}
