/*
 * Twelve independent double-valued counters kept as plain get/set properties. There is no logic,
 * validation or derived value, so every property starts at 0 and holds only what callers write
 * into it.
 */
namespace Weldalio.Widgets
{
    /// <summary>
    /// With no access modifier the class is internal, so only code in the same assembly can create
    /// or read it.
    /// </summary>
    class HuanShouStatistic
    {
        public double DuoHuanCount
        {
            get;
            set;
        }
        public double KongHuanCount
        {
            get;
            set;
        }
        public double ShuangKaiCount
        {
            get;
            set;
        }
        public double ShuangPingCount
        {
            get;
            set;
        }
        public double DuoKaiCount
        {
            get;
            set;
        }
        /// <summary>
        /// Only DuoKai, KongKai, KongPing and DuoPing have a matching Yellow counter. DuoHuan,
        /// KongHuan, ShuangKai and ShuangPing have none.
        /// </summary>
        public double DuoKaiYellowCount
        {
            get;
            set;
        }
        public double KongKaiCount
        {
            get;
            set;
        }
        public double KongKaiYellowCount
        {
            get;
            set;
        }
        public double KongPingCount
        {
            get;
            set;
        }
        public double KongPingYellowCount
        {
            get;
            set;
        }
        public double DuoPingCount
        {
            get;
            set;
        }
        public double DuoPingYellowCount
        {
            get;
            set;
        }
    }
}
