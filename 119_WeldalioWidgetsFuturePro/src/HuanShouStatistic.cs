/*
 * Holds one set of turnover and open/close volume counts as independent double auto-properties
 * with no logic, so nothing here keeps the counts consistent with each other; any caller filling
 * or reading them must do that itself.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets.FuturePro {    
    /// <summary>
    /// 换手的结构
    /// </summary>
    class HuanShouStatistic {
        /// <summary>
        /// 多换量
        /// </summary>
        public double DuoHuanCount {
            get;                
            set;
        }
        /// <summary>
        /// 空换量
        /// </summary>
        public double KongHuanCount {
            get;                
            set;
        }
        /// <summary>
        /// 双开量
        /// </summary>
        public double ShuangKaiCount {
            get;            
            set;
        }
        /// <summary>
        /// 双平量
        /// </summary>
        public double ShuangPingCount {
            get;            
            set;
        }
        /// <summary>
        /// 多开量
        /// </summary>
        public double DuoKaiCount {
            get;            
            set;
        }
        /// <summary>
        /// Has no summary and is linked to DuoKaiCount by name only; the class does not derive one
        /// from the other.
        /// </summary>
        public double DuoKaiYellowCount {
            get;            
            set;
        }
        /// <summary>
        /// 仓开（空）
        /// </summary>
        public double KongKaiCount {
            get;            
            set;
        }
        /// <summary>
        /// Set separately from KongKaiCount, so callers must keep the two values in step
        /// themselves.
        /// </summary>
        public double KongKaiYellowCount {
            get;            
            set;
        }
        /// <summary>
        /// 平仓（空）
        /// </summary>
        public double KongPingCount {
            get;            
            set;
        }
        /// <summary>
        /// Set separately from KongPingCount; no logic here ties the two together.
        /// </summary>
        public double KongPingYellowCount {
            get;            
            set;
        }
        /// <summary>
        /// 平仓（多）
        /// </summary>
        public double DuoPingCount {
            get;            
            set;
        }
        /// <summary>
        /// Set separately from DuoPingCount; no logic here ties the two together.
        /// </summary>
        public double DuoPingYellowCount {
            get;            
            set;
        }
    }
}
