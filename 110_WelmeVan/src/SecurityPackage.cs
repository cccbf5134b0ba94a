/*
 * Holds the state of one outgoing request and its outcome: business, operation and suggestion
 * text, the message to send, the result and analysis enums, the response received and an optional
 * push subscription. The first constructor sets the analysis type and leaves the subscription
 * null; the second sets the subscription and leaves the analysis as Unknow. Static helpers turn a
 * ResultType into display text, parse an AnalysisType from a string, and build the time-conversion
 * settings.
 */
using System;
using System.Net.Http;
using Weldalio.Context.Misc;
using Weldalio.Core.DataModel;
using Weldalio.Gms.Wrapper;

namespace WelmeVan
{
    /// <summary>
    /// 这个分析包
    /// </summary>
    class SecurityPackage
    {
        /// <summary>
        /// 业务类型
        /// </summary>
        public string _Business;

        /// <summary>
        ///操作类型
        /// </summary>
        public string _Operation;

        /// <summary>
        /// 建议
        /// </summary>
        public string _Suggestion;

        /// <summary>
        /// 状态描述
        /// </summary>
        public ResultType _Result = ResultType.Default;


        /// <summary>
        /// 最分析类型
        /// </summary>
        public AnalysisType _Analysis = AnalysisType.Unknow;


        /// <summary>
        /// 最即将可能发送出去的文字
        /// </summary>
        public string _SendMessage = "";

        /// <summary>
        /// 返回包
        /// </summary>
        public Weldalio.Core.Protocols.DataResponse _Response;

        /// <summary>
        /// Set only by the second constructor; otherwise it stays null.
        /// </summary>
        public IPushDoSubcribe _Subcibe = null;

        /// <summary>
        /// Recomputed from _Result on each read, so it follows later changes to that field.
        /// </summary>
        public string _ResultString => ResultTypeToString(_Result);

        public static string ResultTypeToString(ResultType type)
        {
            string res = "";
            switch (type)
            {
                case ResultType.Default:
                    res = "未知";
                    break;
                case ResultType.Error:
                    res = "错误";
                    break;
                case ResultType.Empty:
                    res = "空包";
                    break;
                case ResultType.Abnormal:
                    res = "异常";
                    break;
                case ResultType.Sucess:
                    res = "成功";
                    break;
                case ResultType.Fail:
                    res = "失败";
                    break;
                // A value with no case here returns the empty starting string.
                default:
                    break;
            }
            return res;
        }

        public SecurityPackage(string _business, string _operation, string _suggestion, string sendMessage, AnalysisType type= AnalysisType.Unknow)
        {
            _Business = _business;
            _Operation = _operation;
            _Suggestion = _suggestion;
            _SendMessage = sendMessage;
            _Analysis = type;
        }

        public SecurityPackage(string _business, string _operation,  string sendMessage, IPushDoSubcribe subcribe,string _suggestion = "")
        {
            _Business = _business;
            _Operation = _operation;
            _Suggestion = _suggestion;
            _SendMessage = sendMessage;
            _Subcibe = subcribe;
        }

        public static AnalysisType StringToAnalysisType(string TypeValue) {
            AnalysisType atype = AnalysisType.Unknow;
            // This TryParse overload is case-sensitive and also accepts numeric text; its bool
            // result is not checked.
            Enum.TryParse<AnalysisType>(TypeValue,out atype);
            return atype;
        }

        /// <summary>
        /// 时间对转换的配置，因为consumer那边对转换时间有要求，转换成北京时间
        /// </summary>
        /// <returns></returns>
        public static Weldalio.Core.ConvertTimeArg GetBJTimeConvertArg() {
            Weldalio.Core.ConvertTimeArg arg = new Weldalio.Core.ConvertTimeArg();
            ITimeZoneMarketInfoService infoservice = WeldalioContexHelper.WeldalioConext.GetInterface<ITimeZoneMarketInfoService>();
            // When the service is missing, the source offset falls back to the same -28800 used as
            // the target below, and daylight saving falls back to false, so the source and target
            // settings match.
            arg.TimeZone = infoservice?.get_time_zone(Weldalio.Core.Security.BadSecurity) ?? -28800;
            arg.IsDayLight = infoservice?.get_time_daylights(Weldalio.Core.Security.BadSecurity) ?? false;
            // The target offset is fixed no matter what the service reports for the source.
            arg.TimeZoneConvert = -28800;
            arg.IsDayLightConvert = false;
            return arg;
        }
    }
}
