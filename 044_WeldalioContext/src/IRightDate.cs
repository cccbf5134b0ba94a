using System;
namespace Weldalio.Context
{
    /// <summary>
    /// Expiration of a right and the days left as a fraction.
    /// </summary>
    public interface IRightDate
    {
        /// <summary>
        /// Level2的到期时间
        /// </summary>
        DateTime ExpirationDate { get; }

        /// <summary>
        /// 剩余天数
        /// </summary>
        double LeftDays { get; }
    }
}
