using System;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 期货条件单数据结构类
    /// </summary>
    public class FuturesConditionOrder
    {
        /// <summary>
        /// 条件单编号
        /// </summary>
        public String ConditionID { get; set; }

        /// <summary>
        /// 证券代码
        /// </summary>
        public String Code { get; set; }

        /// <summary>
        /// 市场
        /// </summary>
        public String Market { get; set; }

        /// <summary>
        /// 条件符
        /// </summary>
        public String ConditionType { get; set; }

        /// <summary>
        /// 条件价格
        /// </summary>
        public String ConditionPrice { get; set; }

        /// <summary>
        /// 记录构造时候的条件价格，用于判断是否修改
        /// </summary>
        public String SourceConditionPrice { get; private set; }

        /// <summary>
        /// 交易方向
        /// </summary>
        public int direction { get; set; }

        /// <summary>
        /// 开平标志
        /// </summary>
        public int OffsetFlag { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public int Volumn { get; set; }

        /// <summary>
        /// 报单类别
        /// 0:限价;1:市价
        /// </summary>
        public int PricType { get; set; }

        /// <summary>
        ///被替换合约 保证金上浮(金额）
        ///不是填写的值，这是计算来的值
        /// </summary>
        public double LimitPrice { get; set; }

        /// <summary>
        /// 组合类型
        /// 1:対锁;0:追击
        /// </summary>
        public String StopType { get; set; }

        /// <summary>
        /// 条件单操作类型
        /// 增删改
        /// </summary>
        public DataOperateTypes operateType { get; set; }



        /// <summary>A copy to change without changing this one (every member is a value or a string).</summary>
        public FuturesConditionOrder DeepCopy()
        {
            return (FuturesConditionOrder)MemberwiseClone();
        }

        /// <summary>
        /// 把数据结构转换为飞行命令协议的字符串形式
        /// </summary>
        public String ToFlightString()
        {
            String ustr = "";
            try
            {
                // Fields are joined with '|', except ConditionType and ConditionPrice, which are
                // written with no separator. Example: operate type 1, ID "7", code "ABC", market
                // "M", ">=" and "3500", then 0, 1, 2, 0, 0 gives "1|7|ABC|M|>=3500|0|1|2|0|0".
                // Null strings become empty, and LimitPrice uses the current culture's number
                // format.
                ustr = $"{(int)operateType}|{ConditionID}|{Code}|{Market}|{ConditionType}{ConditionPrice}|{direction}|{OffsetFlag}|{Volumn}|{PricType}|{LimitPrice}";
            }
            catch (Exception exp)
            {
                Logger.Error(exp.Message);
            }
            // On failure the error is logged and an empty string is returned.
            return ustr;
        }
    }

}
