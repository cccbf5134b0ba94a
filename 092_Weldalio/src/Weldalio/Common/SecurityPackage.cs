/*
 * Holds one record: business and operation names, a suggestion, the raw sent text, a result code,
 * an analysis type, the response and an optional push subscription. One constructor sets the
 * analysis type, the other the subscription, and each leaves the other at its default. Neither
 * sets _Result or _Response, so those stay at their defaults until assigned directly.
 */
using System;
using System.Windows;

namespace Weldalio.Common
{
    public class SecurityPackage
    {
        public string _Business;

        public string _Operation;

        public string _Suggestion;

        public ResultType _Result;

        public AnalysisType _Analysis;

        public Weldalio.Core.Protocols.DataResponse _Response;

        public IPushDoSubcribe _Subcibe;




        /// <summary>
        /// Display form of _Result, recomputed on each read.
        /// </summary>
        public string _ResultString
        {
            get
            {
                return ResultTypeToString(_Result);
            }
        }

        /// <summary>
        /// Maps each ResultType to a label; a value not in the switch yields the empty string.
        /// </summary>
        public static string ResultTypeToString(ResultType type)
        {
            string result = "";
            switch (type )
            {
                case ResultType.Default:
                    result = "未知";
                    break;
                case ResultType.Error:
                    result = "错误";
                    break;
                case ResultType.Empty:
                    result = "空包";
                    break;
                case ResultType.Abnormal:
                    result = "异常";
                    break;
                case ResultType.Sucess:
                    result = "成功";
                    break;
                case ResultType.Fail:
                    result = "失败";
                    break;
            }
            return result;
        }
        /// <summary>
        /// 发送的原始数据
        /// </summary>
        public string _SendMessage = "";

        public SecurityPackage(string _business, string _operation, string _suggestion, string sendMessage, AnalysisType type = AnalysisType.Unknow)
        {
            this._Business = _business;

            this._Operation = _operation;

            this._Suggestion = _suggestion;

            this._SendMessage = sendMessage;

            this._Analysis = type;
        }

        /// <summary>
        /// Leaves _Analysis at the enum's zero value, because only the other constructor sets it.
        /// </summary>
        public SecurityPackage(string _business, string _operation, string sendMessage, IPushDoSubcribe subcribe, string _suggestion = "" )
        {
            this._Business = _business;

            this._Operation = _operation;

            this._Suggestion = _suggestion;

            this._SendMessage = sendMessage;

            this._Subcibe = subcribe;
        }

        /// <summary>
        /// Accepts a member name (case-sensitive) or a number. The result is whatever TryParse
        /// writes into _type: the parsed value, or default(AnalysisType) when parsing fails.
        /// </summary>
        public static AnalysisType StringToAnalysisType(string TypeValue)
        {
            AnalysisType _type = AnalysisType.Unknow;
            Enum.TryParse<AnalysisType>(TypeValue, out _type);
            return _type;
        }
        
    }
}
