/*
 * Describes one recommendation block and publishes its percentage change, Zdf, to subscribers.
 * Only Zdf is ever reported through PropertyChanged: a new subscriber is called at once, and every
 * set of Zdf calls all subscribers again. Identity comes from Key, built from StrategyID, Query or
 * Tag, and drives both Equals and GetHashCode, while RequestParam picks its value by a similar
 * rule. StrategyID uses int.MinValue to mean no id.
 */
using Weldalio.Core;
using Weldalio.Table.BaseModel;
using System.Collections.Generic;
using System.ComponentModel;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 推荐块分以下几种情况：
    /// 1、推荐块，单纯的块，没有查询字串，也没有ID
    /// 2、推荐块，有查询字串，有ID
    /// 3、推荐块，有查询字串，ID=int.MinValue
    /// 4、推荐块，没有查询字串，有ID
    /// </summary>
    public class RecommendBlockData:INotifyPropertyChanged
    {
        private event PropertyChangedEventHandler _zdfChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _zdfChanged += value;
                try
                {
                    // A new subscriber receives a Zdf notification immediately; anything it throws
                    // is swallowed so subscribing never fails.
                    value(this, new PropertyChangedEventArgs("Zdf"));
                }
                catch
                {

                }
            }
            remove
            {
                _zdfChanged -= value;
            }
        }
        /// <summary>
        /// 是否无效
        /// </summary>
        public bool IsBad
        {
            get;
            // Set to true only in the initializer of the static Bad instance.
            private set;
        }

        /// <summary>
        /// 块的名称
        /// </summary>
        public string BlockName { get; set; }

        /// <summary>
        /// 所配的子块
        /// </summary>
        public List<Chunk> Chunks { get; set; }

        /// <summary>
        /// 今日机会块的Summary
        /// </summary>
        public string Summary { get; set; }

        /// <summary>
        /// 当前块
        /// </summary>
        public List<Security> RecommendSecurities { get; set; } = new List<Core.Security>();

        /// <summary>
        /// 已选块
        /// </summary>
        public List<Security> Securities { get; set; } = new List<Core.Security>();

        /// <summary>
        /// 策略ID
        /// </summary>
        public int StrategyID { get; set; } = int.MinValue;

        /// <summary>
        /// 组合式查询字串
        /// </summary>
        public string Query { get; set; } = string.Empty;

        /// <summary>
        /// 表头列信息
        /// </summary>
        public List<IDDtos> HeaderDefines { get; set; } = new List<IDDtos>();

        /// <summary>
        /// 策略类型
        /// </summary>
        public StrategyType StrategyType { get; set; }

        /// <summary>
        /// 涨跌幅计算器
        /// </summary>
        public ZdfCaluculator Calculator { get; set; }

        /// <summary>
        /// 块对应的指数
        /// </summary>
        public Security MappingJalsavanIndexSecurity { get; set; } = Security.BadSecurity;

        /// <summary>
        /// 额外数据
        /// </summary>
        public Dictionary<string,object> ExtraData { get; set; } = new Dictionary<string, object>();

        private double _zdf=double.NaN;
        /// <summary>
        /// 涨跌幅
        /// </summary>
        public double Zdf {
            get
            {
                return _zdf;
            }
            set
            {
                // Starts as NaN; the setter stores first, then notifies on every set even if the
                // value is unchanged, and handler exceptions are swallowed with the new value
                // already kept.
                try 
                {
                    _zdf = value;
                    _zdfChanged?.Invoke(this, new PropertyChangedEventArgs("Zdf"));

                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// 块的ID
        /// </summary>
        public string BlockId { get; set; }

        /// <summary>
        /// 是否单纯的今日机会块，没有查询字串
        /// </summary>
        public bool IsPureToday { get => (StrategyType==Widgets.StrategyType.TodayChance||StrategyType==Widgets.StrategyType.ZCXChance)
                                       && string.IsNullOrEmpty(Query); }

        /// <summary>
        /// 如果单击显示，则显示在哪个块中
        /// </summary>
        public string Tag
        {
            get;set;
        }

        /// <summary>
        /// 击中键
        /// </summary>
        public string Key
        {
            get
            {
                // Example: StrategyID 42 gives "42"; with int.MinValue, Query "q" gives "q", and
                // an empty Query falls back to Tag, which may be null.
                if (StrategyID == int.MinValue)
                {
                    if (string.IsNullOrEmpty(Query))
                        return Tag;
                    return Query;
                }
                else
                {
                    return StrategyID.ToString();
                }
            }
        }

        /// <summary>
        /// 请求参数
        /// </summary>
        public string RequestParam
        {
            get
            {
                // Same order as Key, except an empty Query falls back to BlockName instead of Tag.
                if (StrategyID == int.MinValue)
                {
                    if (string.IsNullOrEmpty(Query))
                        return BlockName;
                    return Query;
                }
                else
                {
                    return StrategyID.ToString();
                }
            }
        }
        public override bool Equals(object obj)
        {
            var other = obj as RecommendBlockData;
            if (other == null)
                return false;
            // Blocks match when their Key strings match, so an id of 42 and a Query of "42"
            // compare equal.
            return other.Key==this.Key;
        }

        /// <summary>
        /// Throws when Key is null, as with no id, an empty Query and a null Tag.
        /// </summary>
        public override int GetHashCode() =>
            Key.GetHashCode();

        /// <summary>
        /// One shared instance marked IsBad; its other members keep their defaults.
        /// </summary>
        public static RecommendBlockData Bad = new RecommendBlockData() { IsBad=true };

    }
}
