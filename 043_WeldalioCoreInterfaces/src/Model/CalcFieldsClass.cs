/*
 * Pairs a result field name with integer input parameters keyed by name. InputParams starts as an
 * empty dictionary, so callers can add entries without creating it.
 */
using Weldalio.Core.Interfaces.Interface.DataAccess;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Weldalio.Core.Interfaces.Model
{
    public class CalcFieldsClass
    {
        /// <summary>
        /// 结果字段
        /// </summary>
        public string DataField { get; set; }

        /// <summary>
        /// 输入参数
        /// </summary>
        public Dictionary<string, int> InputParams { get; set; } = new Dictionary<string, int>();
    }
}
