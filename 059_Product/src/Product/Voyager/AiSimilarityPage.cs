/*
 * Shows securities related to the current one, each with a similarity ratio. When the page is
 * visible, a new security starts DoRequest, which asks the info server for a JSON object of
 * related codes and ratios. DoReqplyReqsecurityHandle stores those pairs in list_data and requests
 * the securities for the codes, passing that reply to DoReqplySubReqsecurityHandle. CalcData turns
 * list_data into two display fields per security. A failed or unparsable step collapses both lists
 * and shows both no-result labels.
 */
using Weldalio.Core;
namespace Product.Voyager
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media.Effects;
    using Weldalio.Sdk;
    using Weldalio.Sdk.Controls;
    using Weldalio.Sdk.ModuleModel;
    using Product.Voyager;
    using Newtonsoft.Json.Linq;
    using Weldalio.Sdk.Quotes;

    public partial class AiSimilarityPage : WidgetLayout, ISecuritySettable, IGroupable
    {
        private Security _security;

        public Security security
        {
            get
            {
                return _security;
            }
            set
            {
                // Reassigning the same security sends nothing. A new value is stored even while
                // the page is hidden, but only a visible page sends a request.
                if (_security == value)
                {
                    return;
                }
                _security = value;
                if (Visibility != Visibility.Visible)
                {
                    return;
                }
                DoRequest();
            }
        }
        public Widget stock_list;
        public Widget block_list;
        public Label NoResultLabel1;
        public Label NoResultLabel2;

        /// <summary>
        /// Unlike the setter, this stores the value unconditionally. It forwards the value to each
        /// child Widget whose CastGroup equals WidgetGroups.InLayout, and it requests again when
        /// visible even if the security is unchanged.
        /// </summary>
        public void Set_Security(Security value)
        {
            _security = value;
            foreach (var child in (Content as Grid).Children)
            {
                if (child is Widget)
                {
                    if (((child as Widget).CastGroup == WidgetGroups.InLayout))
                    {
                        (child as ISecuritySettable).security = value;
                    }
                }
            }
            if (Visibility != Visibility.Visible)
            {
                return;
            }
            DoRequest();
        }

        private WidgetGroup _CastGroup;
        public WidgetGroup CastGroup
        {
            get
            {
                return _CastGroup;
            }
            set
            {
                _CastGroup = value;
            }
        }

        /// <summary>
        /// Type 0 shows the block list and hides the second no-result label, and type 1 does the
        /// reverse. Other values change nothing, and the stock list and first label are never
        /// touched.
        /// </summary>
        private void CollapsLabel(int type)
        {
            if(type==0)
            {
                block_list.Visibility = Visibility.Visible;
                NoResultLabel2.Visibility = Visibility.Collapsed;
            }
            else if (type == 1)
            {
                block_list.Visibility = Visibility.Collapsed;
                NoResultLabel2.Visibility = Visibility.Visible;
            }
        }

        List<AiSimilaityData> list_data;
        /// <summary>
        /// Replaces list_data on every reply. The first request is handed to GC_Timer_Instance
        /// after both the success path and the catch path.
        /// </summary>
        public void DoReqplyReqsecurityHandle(Weldalio.Sdk.Requestor req, Weldalio.Sdk.ReplyData listdata)
        {
            try
            {
                dynamic reply = listdata;
                string json = reply.data;// 返回的数据，6个字符长度的所谓相关代码集合
                list_data = new List<AiSimilaityData>();

                // A parse failure hides both lists and shows both no-result labels.
                JObject jData = JObject.Parse(json);
                List<string> codes = new List<string>();
                foreach (var child in jData.Children())//这边解json对象
                {
                    // For a plain property name the path is the name itself, and Last is the
                    // property's value. So {"600000":"0.85"} yields code "600000" and ratio
                    // "0.85".
                    string k = child.Path;
                    string v = child.Last.ToString();
                    codes.Add(k);
                    list_data.Add(new AiSimilaityData(k, v));
                }

                Weldalio.Sdk.Quotes.SearchLikeSecurityRequestArgs ss = new Weldalio.Sdk.Quotes.SearchLikeSecurityRequestArgs(codes);
                var main_request = DataService.Current.Provider.SendRequest(ss);
                main_request.DoneUI(this.DoReqplySubReqsecurityHandle);
                // A failed follow-up request also switches the page to the no-result state and is
                // handed to GC_Timer_Instance.
                main_request.FailUI((__, e) =>
                {
                    stock_list.Visibility = Visibility.Collapsed;
                    block_list.Visibility = Visibility.Collapsed;
                    NoResultLabel1.Visibility = Visibility.Visible;
                    NoResultLabel2.Visibility = Visibility.Visible;
                    GC_Timer_Instance.GetInstance().AddNewRequest(__);
                });
            }
            catch
            {
                stock_list.Visibility = Visibility.Collapsed;
                block_list.Visibility = Visibility.Collapsed;
                NoResultLabel1.Visibility = Visibility.Visible;
                NoResultLabel2.Visibility = Visibility.Visible;
            }

            GC_Timer_Instance.GetInstance().AddNewRequest(req);
        }
        /// <summary>
        /// Without a security nothing is sent. The query path carrying the security code is encoded
        /// as GBK bytes, then as Base64, and sent with is_base64url set. Only a successful reply is
        /// handled.
        /// </summary>
        private void DoRequest()
        {
            if (security == null)
            {
                return;
            }
            var id = security.code.ToString();
            var s = System.Convert.ToBase64String(Encoding.GetEncoding("gbk").GetBytes("/zx/relevantcode.lua?op=get&code=" + id));
            var mm = new Weldalio.Sdk.Quotes.InfoServerFileRequestArgs(s);
            mm.is_base64url = true;
            var main_request = DataService.Current.Provider.SendRequest(mm);
            main_request.DoneUI(this.DoReqplyReqsecurityHandle);
        }

        /// <summary>
        /// 重写股票计算后处理得到的值
        /// </summary>
        /// <param name="securities"></param>
        /// <param name="list_data"></param>
        /// <returns></returns>
        private Weldalio.Sdk.Quotes.RealtimeReplyData CalcData(List<Weldalio.Sdk.Security> securities, List<AiSimilaityData> list_data)
        {
            // Only securities with a matching code in list_data get an entry in the reply. Field
            // 900010 holds the ratio as a percentage with one decimal, so "0.853" becomes 85.3 and
            // then "85.3%". Field 900011 holds is_add_security for the page's security and this
            // one.
            Dictionary<Weldalio.Sdk.Security, Dictionary<Weldalio.Sdk.Field, Weldalio.Sdk.FieldValue>> values_ = new Dictionary<Security, Dictionary<Weldalio.Sdk.Field, Weldalio.Sdk.FieldValue>>();
            foreach (var sec in securities)
            {
                AiSimilaityData sb = list_data.Find(i => i.code == sec.code.ToString());
                if (sb != null)
                {
                    if (sb.code == sec.code.ToString())
                    {
                        Dictionary<Weldalio.Sdk.Field, Weldalio.Sdk.FieldValue> new_fields = new Dictionary<Weldalio.Sdk.Field, Weldalio.Sdk.FieldValue>();
                        var i = QuoteField.FromID(900010u);
                        var j = QuoteField.FromID(900011u);
                        var ss = Convert.ToDouble(sb.ratio) * 100;
                        new_fields[i] = new Weldalio.Sdk.FieldValue(ss.ToString("F1") + "%");
                        // The overlap control is shared through DrawLineTools_instance and built
                        // once, around whatever security this page holds at that moment.
                        if (DrawLineTools_instance.instance.m_overlap_control == null)
                        {
                            DrawLineTools_instance.instance.m_overlap_control = new Weldalio.Sdk.Controls.OverlappedControl(true, security);
                        }
                        var tt = DrawLineTools_instance.instance.m_overlap_control.is_add_security(security, sec);
                        new_fields[j] = new Weldalio.Sdk.FieldValue(tt);
                        values_[sec] = new_fields;
                    }
                }
            }
            return new Weldalio.Sdk.Quotes.RealtimeReplyData(values_);
        }
        /// <summary>
        /// Requests again whenever the page becomes visible, which picks up a security that was
        /// assigned while it was hidden.
        /// </summary>
        void ue(object sende, DependencyPropertyChangedEventArgs re)
        {
            if (IsVisible)
                DoRequest();
        }
    }

    public class AiSimilaityData
    {
        public string code = string.Empty;
        public string ratio = string.Empty;

        public AiSimilaityData(string c, string r)
        {
            code = c;
            ratio = r;
        }
    }
}
