using System.IO;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Interface;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Common
{
    /// <summary>
    /// Web page that shows content for the current security. The URL is BaseUrl plus the code, or
    /// BaseUrl plus the market's OldID and the code for certain markets. The page is navigated when
    /// it becomes visible and when the security changes while visible.
    /// </summary>
    public abstract class SecurityWebPage : UserControl, ISecuritySettable, IGroupable
    {
        #region 数据域

        protected Sdk.WebIntegration.WebControl ActualWebControl;
        protected abstract string BaseUrl { get; }
        protected abstract bool CanNavigateSecurity { get; }
        #endregion

        #region 构造函数

        public SecurityWebPage()
        {
            // ActualWebControl is still null here, so the control is built on first visibility.
            Content = ActualWebControl;
            IsVisibleChanged += (sender, e) =>
            {
                // bOnce is local to each event call, so it is always true and the else branch
                // never runs.
                bool bOnce = true;
                if ((bool)e.NewValue)
                {
                    if (bOnce)
                    {
                        if (ActualWebControl == null)
                        {
                            ActualWebControl = new Sdk.WebIntegration.WebControl();
                        }

                        Content = ActualWebControl; //以提高效率
                        bOnce = false;
                    }
                    else
                    {
                        Content = ActualWebControl;
                    }

                    if (Security.IsNullOrBad(_security))
                    {
                        return;
                    }

                    //改动 2018-10-29 （支持个股名）
                    if (ActualWebControl.is_need_reload)
                    {
                        // Path.Combine inserts no extra separator because BaseUrl already ends in
                        // "/", e.g. BaseUrl + "600000".
                        var url = Path.Combine(BaseUrl, _security.Code.ToString());
                        if (_security.Market.IsOneOf(Markets.UKQBYG, Markets.UZZI))
                        {
                            if (Market.IsNullOrBad(_security.Market))
                            {
                                return;
                            }

                            var num = _security.Market.Info.OldID;
                            url = BaseUrl + num + "/" + _security.Code;
                        }

                        // The trailing slash is added only on this path, not in the security
                        // setter.
                        url += "/";
                        ActualWebControl.navigate(url);
                    }
                }
                else
                {
                    // Hidden pages release their content; the diagnostic page also goes to a blank
                    // page.
                    Content = null;
                    if (this is DiagnosticWebPage)
                    {
                        ActualWebControl.GotoBlankPage();
                    }
                }
            };
        }

        #endregion

        #region 属性

        /// <summary>
        /// Starts as BadSecurity, so nothing is navigated until a real security is set.
        /// </summary>
        public Security _security = Security.BadSecurity;

        public Security Security
        {
            get { return _security; }
            set
            {
                if (_security == value)
                {
                    return;
                }
                _security = value;

                //改动 2018-10-22 （添加个股名）
                if (IsVisible)
                {
                    if (!CanNavigateSecurity)
                    {
                        // A security the page cannot show is replaced by BadSecurity and not
                        // navigated.
                        _security = Security.BadSecurity;
                        return;
                    }
                    if (ActualWebControl == null)
                    {
                        ActualWebControl = new Sdk.WebIntegration.WebControl();
                    }
                    var path = Path.Combine(BaseUrl, _security.Code.ToString());
                    // UKQBYG and UZZI use the OldID form here, as in the visibility handler.
                    if (_security.Market.IsOneOf(Markets.UKQBYG, Markets.UZZI))
                    { //新版财经日历对数据进行分类
                        if (Market.IsNullOrBad(_security.Market))
                        {
                            return;
                        }
                        var idNumber = _security.Market.Info.OldID;
                        path = BaseUrl + idNumber + "/" + _security.Code;
                    }
                    ActualWebControl.navigate(path);
                }

            }
        }

        public WidgetGroup CastGroup { get; set; }

        #endregion
    }

    /// <summary>
    /// 个股诊断页
    /// </summary>
    public class DiagnosticWebPage : SecurityWebPage
    {
        protected override string BaseUrl => "http://doctor.stockdiag.example/";

        /// <summary>
        /// Diagnosis only covers Shanghai and Shenzhen A and B shares.
        /// </summary>
        protected override bool CanNavigateSecurity => _security.Market.IsOneOf(
            Markets.ShanghaiStockA, Markets.ShanghaiStockB,
            Markets.ShenzhenStockA, Markets.ShenzhenStockB);
    }
}
