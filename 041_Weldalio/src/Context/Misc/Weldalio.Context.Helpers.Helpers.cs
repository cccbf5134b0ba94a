/*
 * Exposes the SDK's static Helpers class as the IHelpers service for images, security lookups,
 * periods, formatting and small windows. Each method hands its arguments unchanged to an SDK
 * method of the same or a snake-case name and returns that result. ShowGuestUserMessageBox is the
 * exception: it adds a null third argument. No state is kept here, so all behaviour, including
 * handling of null or empty input, lives in the SDK.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Controls;
using HelpersSdk = Weldalio.Sdk;

namespace Weldalio.Context.Misc
{
    [WeldalioInterface(typeof(IHelpers))]
    class HelpersImpl : Singleton<HelpersImpl>, IHelpers
    {
        #region 图片相关
        /// <summary>
        /// Expects a full image path and returns the SDK's Image; GetResImage below takes a
        /// resource path instead.
        /// </summary>
        public Image GetExitResImage(string imgNameFullPath)
        {
            return HelpersSdk.Helpers.GetExitResImage(imgNameFullPath);
        }

        public Image GetResImage(string path)
        {
            return HelpersSdk.Helpers.GetResImage(path);
        }

        #endregion

        #region 代码转换相关

        /// <summary>
        /// Returns the SDK task without awaiting it, so a fault inside the task surfaces only when
        /// the caller awaits it.
        /// </summary>
        public Task<Security> GetSecurityAsync(uint MainOldId, string code)
        {
            return HelpersSdk.Helpers.GetSecurityAsync(MainOldId, code);
        }


        #endregion

   
        public string GetSelfStockBrushColorKey(Security security)
        {
            return HelpersSdk.Helpers.GetSelfStockBrushColorKey(security);
        }

        #region 日周月显示及数据相关内容
        /// <summary>
        /// isWithSecond defaults to true, so callers that omit it get the same value forwarded.
        /// </summary>
        public List<Period> GetAllPeiods( bool isWithDay, bool isWithSecond = true)
        {
            return HelpersSdk.Helpers.GetAllPeiods(isWithDay, isWithSecond);
        }
        public List<Period> GetShowPeriods(bool is_with_day)
        {

            return HelpersSdk.Helpers.GetShowPeriods(is_with_day);
        }
        #endregion


   
        /// <summary>
        /// Forwards to the snake-case open_web_window, passing url, title and window size as given.
        /// </summary>
        public void OpenWebWindow(string url,string title,int width,int height)
        {
            HelpersSdk.Helpers.open_web_window(url, title, width, height);
        }

        public int SetHeight(string fontkey,int marginValue)
        {
            return HelpersSdk.Helpers.SetHeight(fontkey,marginValue);
        }

        public void LoopAction(int steps, Action action)
        {
            HelpersSdk.Helpers.LoopAction(steps, action);
        }

        public bool IsLimitUpOrLimitDown(Security se,double value,double upperlim, double lowerlim)
        {
            return HelpersSdk.Helpers.IsLimitUpOrLimitDown(se, value, upperlim, lowerlim);
        }

        public string ConverVolumeToString(double volume, double unit_scale, double max, string format, bool ShowUnit)
        {
            return HelpersSdk.Helpers.ConverVolumeToString(volume, unit_scale, max, format, ShowUnit);
        }

        public string GetSelfStockBrushColorKeyNoCheck(Security security)
        {
            return HelpersSdk.Helpers.GetSelfStockBrushColorKeyNoCheck(security);
        }

        public bool SearchBlockNameByPinyin(string pinyin_headers, string all_block_chinese_names)
        {
            return HelpersSdk.Helpers.SearchBlockNameByPinyin(pinyin_headers, all_block_chinese_names);
        }

        /// <summary>
        /// Returns whatever list sort_list_period gives back, so this wrapper does not decide
        /// whether the input list itself is reordered.
        /// </summary>
        public List<Period> SortListPeriod(List<Period> list_period)
        {
            return HelpersSdk.Helpers.sort_list_period(list_period);
        }

        public void ShowWaringMessageBox(string MessageString, string MessageTitle)
        {
            HelpersSdk.Helpers.ShowWaringMessageBox(MessageString, MessageTitle);
        }

        public int GetTextLength(string text)
        {
            return HelpersSdk.Helpers.GetTextLength(text);
        }

        public string GetNewListingSignText(string sign)
        {
            return HelpersSdk.Helpers.GetNewListingSignText(sign);
        }

        public System.Windows.Window ShowFeedbackWindow()
        {
            return HelpersSdk.Helpers.ShowFeedbackWindow();
        }

        public ConvertTimeArg GetTimeConvertArg(Security sourceSecurity, bool showExchangeTime,Security targetSecurity)
        {
            return HelpersSdk.Helpers.GetTimeConvertArg(sourceSecurity, showExchangeTime, targetSecurity);
        }

        /// <summary>
        /// Forwards to wechart_reg, taking no arguments and returning nothing.
        /// </summary>
        public void WeChatReg()
        {
            HelpersSdk.Helpers.wechart_reg();
        }

        /// <summary>
        /// A null is always passed as the third argument, so callers of this interface cannot
        /// supply that value.
        /// </summary>
        public bool? ShowGuestUserMessageBox(double width, double height)
        {
            return HelpersSdk.Helpers.ShowGuestUserMessageBox(width, height, null);
        }
    }
}
