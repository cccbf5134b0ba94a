/*
 * Handles calls from a CefSharp-hosted web page. Each method takes a dynamic argument object and
 * reads named string properties from it through cefWebCenter.instance. It then calls the draw-line
 * sharing helpers or the option data helper. Where the page expects a reply, a string is sent to
 * its "success" JavaScript callback, but only when that callback is present and not disposed.
 */
using CefSharp;
using Flight.Sdk;
using Weldalio.Sdk.DrawLineTool;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Util;
using System;
using System.Timers;

namespace Weldalio.CompositeControl.WebIntegration
{
  public partial class Util_cef_dispatch : base_cef_dispatch
  {
    public async void jumpDrawLineProgramme(dynamic dic = null)
    {
      try
      {
        if (dic != null)
        {
          string marketId = cefWebCenter.instance.getProperty(dic, "marketId");
          string stockCode = cefWebCenter.instance.getProperty(dic, "stockCode");
          string period = cefWebCenter.instance.getProperty(dic, "period");
          DrawLineShareHelper.JumpToSecurity(marketId, stockCode, period);
          // Pauses 400 ms after the jump before opening the share manager window for the same
          // market, code and period; callers are not held up because the method is async void.
          await System.Threading.Tasks.Task.Delay(400);
          DrawLineShareHelper.OpenDrawLineShareManagerWindow(marketId, stockCode, period);
        }
      }
      catch (Exception e)
      {
        LogHelper.Quote.LogError("Jump drawline programe error:" + e.ToString());

      }
    }
    public async void checkPeriodSupported(dynamic dic = null)
    {
      bool isSupported = false;

      if (dic != null)
      {
        string period = cefWebCenter.instance.getProperty(dic, "period");
        // Period "8192" is accepted directly, without consulting the show list.
        if (period == "8192")
        {
          isSupported = true;
        }
        else
        {
          // Otherwise the period is supported if it equals the translated real id of any period
          // from GetShowPeriods(true); the loop stops at the first match.
          foreach (Period item in Helpers.GetShowPeriods(true))
          {
            string value = DrawLineShareHelper.GetTransPeriod(item.GetRealId());
            if (period == value)
            {
              isSupported = true;
              break;
            }
          }
        }
      }

      // Reached even when dic is null, in which case isSupported stays false.
      IJavascriptCallback successCallback = cefWebCenter.instance.GetCallbackProperty(dic, "success");
      if (successCallback != null && (!successCallback.IsDisposed))
      {
        string b = isSupported ? "true" : "false";
        // Builds the JSON by hand, for example {"supportPeriod":true} for a supported period.
        string json = "{\"supportPeriod\":" + b + "}";
        await successCallback.ExecuteAsync(json);
      }
    }

    public void updateCilentVersion()
    {
      DrawLineShareHelper.OpenClientVersionUpdateWindow();
    }

    public async void getAllVolumeData(dynamic dic)
    {
      try
      {
        string code = cefWebCenter.instance.getProperty(dic, "code");
        // The helper's string result is passed to the page unchanged, with no parsing here.
        string allVolumeData = OptionPageHelper.GetInstance().GetAllVolumeData(code);
        IJavascriptCallback successCallback = cefWebCenter.instance.GetCallbackProperty(dic, "success");
        if (successCallback != null && (!successCallback.IsDisposed))
        {
          await successCallback.ExecuteAsync(allVolumeData);
        }
        return;
      }
      catch (Exception ex)
      {
        // Failures while reading properties, fetching data or running the callback are logged
        // rather than rethrown, so the page gets no reply.
        APMLogger.AddQuoteExceptionAndLocal(ex, "Util_cef_dispatch.getAllVolumeData", "");
        return;
      }
    }

    public async void getAllPositionData(dynamic dic)
    {
      try
      {
        string code = cefWebCenter.instance.getProperty(dic, "code");
        string allPositionData = OptionPageHelper.GetInstance().GetAllPositionData(code);
        IJavascriptCallback successCallback = cefWebCenter.instance.GetCallbackProperty(dic, "success");
        if (successCallback != null && (!successCallback.IsDisposed))
        {
          await successCallback.ExecuteAsync(allPositionData);
        }
        return;
      }
      catch (Exception ex)
      {
        // As in getAllVolumeData, an error is logged and no callback is made.
        APMLogger.AddQuoteExceptionAndLocal(ex, "Util_cef_dispatch.getAllPositionData", "");
        return;
      }
    }
  }
}
