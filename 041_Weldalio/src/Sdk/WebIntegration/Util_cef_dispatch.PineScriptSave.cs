/*
 * Saves a Pine script's name, description, type and source from a browser-supplied dictionary onto
 * an existing script found by ID. The work is queued on the WPF dispatcher with BeginInvoke, so
 * the method returns before the outcome is reported back through CallSuccess or CallError. If the
 * save renames the script, the SHSZ candle index configuration is moved from the old name to the
 * new one and the indicator list is reloaded. Afterwards, the current strategy ID is cleared and
 * restored when it matches the saved ID.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.IO.IsolatedStorage;
using System.Net.Mail;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Weldalio.ContextImpl;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.EventAggragetor;
using Weldalio.Table;
using Weldalio.Util;
using Newtonsoft.Json;
using Path = System.IO.Path;
using Weldalio.Context.Interface;
using Timer = System.Windows.Forms.Timer;
using cefWebCenter = Weldalio.Sdk.WebIntegration.cefWebCenter;
using IronPython.Hosting;
using Application = System.Windows.Application;
using ListView = System.Windows.Controls.ListView;
using Weldalio;
using Weldalio.Api.Quotes;
using CefSharp;
using IronPython.Modules;

namespace Weldalio.Sdk.WebIntegration
{
    internal partial class Util_cef_dispatch : base_cef_dispatch
    {
        public void savePineScriptInfo(dynamic dic = null)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
           {
               var id = cefWebCenter.instance.getStringProperty(dic, "ID");
               // Spaces become "_nn_", so "My Script" is saved as "My_nn_Script". The rename check
               // below compares the stored name against this replaced form.
               var name = cefWebCenter.instance.getStringProperty(dic, "Name").Replace(" ", "_nn_");
               var description = cefWebCenter.instance.getStringProperty(dic, "Description");
               var type = cefWebCenter.instance.getStringProperty(dic, "Type");
               var pineScript = cefWebCenter.instance.getStringProperty(dic, "ScriptSource");

               // Only ID, Name and Type must be non-empty. Description and ScriptSource may be
               // empty.
               if ((string.IsNullOrEmpty(id) || string.IsNullOrEmpty(name)) || string.IsNullOrEmpty(type))
               {
                   cefWebCenter.CallError(dic, "param error");
               }
               else
               {
                   // The stored name is read before UpdateScript overwrites it, so a rename can be
                   // detected. It is null when no script has this ID.
                   var scriptInfo = Singleton<PineScriptManagerImpl>.GetInstance().GetScriptByID(id);
                   var oSrcName = scriptInfo?.Name;
                   PineScriptParam param = new PineScriptParam();
                   param.Name = name;
                   param.Description = description;
                   param.Type = type;
                   param.PineScriptObject = pineScript;

                   if (Singleton<PineScriptManagerImpl>.GetInstance().UpdateScript(id, param))
                   {
                       cefWebCenter.CallSuccess(dic, "success");
                       // A missing old name or an unchanged name leaves the indicator
                       // configuration alone.
                       if (!string.IsNullOrEmpty(oSrcName) && oSrcName != name)
                       {
                           UpdateCandleIndexConfig(QuotationLayoutKeys.SHSZ, oSrcName, name);
                           ReloadIndicatorList(QuotationLayoutKeys.SHSZ);
                       }
                   }
                   else
                   {
                       cefWebCenter.CallError(dic, "not exist");
                   }
               }

               // This runs whether validation and the update succeeded or not. The only condition
               // is that the ID matches the current strategy.
               if (!string.IsNullOrEmpty(id) && CurrentStrategyContext.CurrentStrategyId == id)
               {
                   var currentStrategyId = CurrentStrategyContext.CurrentStrategyId;
                   CurrentStrategyContext.CurrentStrategyId = "";
                   CurrentStrategyContext.CurrentStrategyId = currentStrategyId;
               }
           }));
        }
    }
}
