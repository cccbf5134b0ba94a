using System;
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.SnapFlux
{
    /// <summary>
    /// 订阅上下文 - 包含特定订阅的转码信息
    /// </summary>
    public class SubscriptionContext
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dataType">目标数据类型</param>
        public SubscriptionContext(DataType dataType)
        {
            DataType = dataType;
        }

        /// <summary>
        /// 数据类型
        /// </summary>
        public DataType DataType { get; set; }

        /// <summary>
        /// 目标周期 - 精度
        /// </summary>
        public Period Period { get; set; }

        /// <summary>
        /// 附加参数
        /// </summary>
        public Dictionary<string, object> AdditionalParams { get; set; }

        /// <summary>
        /// 字段
        /// </summary>
        public IReadOnlyCollection<Field> Fields { get; set; } = new List<Field>();

        /// <summary>
        /// 重写相等性比较 - 包含Period
        /// </summary>
        public override bool Equals(object obj)
        {
            // Fields and AdditionalParams are left out, so two subscriptions that differ only in
            // fields count as equal.
            if (!(obj is SubscriptionContext other))
                return false;

            return DataType == other.DataType &&
                   Equals(Period, other.Period);
        }

        /// <summary>
        /// 重写哈希码计算 - 包含Period
        /// </summary>
        public override int GetHashCode()
        {
            // Must hash the same members Equals compares, or hashed lookups stop matching equal
            // contexts.
            return HashCode.Combine(DataType, Period);
        }

        /// <summary>
        /// 生成订阅键
        /// </summary>
        /// <returns>订阅键</returns>
        public string GetKey(Security security)
        {
            // The key has no period part when Period is null, e.g. "Code_RealTime" rather than
            // "Code_RealTime_period".
            if (Period != null)
                return $"{security.Code}_{DataType}_{Period}";

            return $"{security.Code}_{DataType}";
        }
    }
}
