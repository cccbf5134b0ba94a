using System.Collections.Generic;
using Weldalio.Core.Interfaces.Model;
using JetBrains.Annotations;
using Weldalio.Core;
using System.Collections.Generic;

namespace App.Dispatchers
{
    /// <summary>
    /// TickQuoteParameter
    /// </summary>
    /// <seealso cref="Weldalio.Core.Interfaces.Model.ITickQuoteParameter" />
    internal class TickQuoteParameter : ITickQuoteParameter
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="TickQuoteParameter" /> class.
        /// </summary>
        /// <param name="security">security</param>
        /// <param name="fields">fields</param>
        public TickQuoteParameter(Security security,
            IReadOnlyCollection<QuoteField> fields)
        {
            // Securities always holds exactly the one given security. Fields is stored as given
            // and may be null.
            SetSecurity(security);
            Fields = fields;
        }

        /// <summary>
        ///     Gets or sets the security.
        /// </summary>
        /// <value>The security.</value>
        [CanBeNull]
        public IReadOnlyCollection<Security> Securities { get; set; } = default;
        /// <summary>
        /// 设置股票
        /// </summary>
        /// <param name="security">The security.</param>
        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        public void SetSecurity(Security security)
        {
            // Each call replaces the list, so this parameter never holds more than one security.
            Securities = new List<Security> { security };
        }



        public IReadOnlyCollection<QuoteField> Fields { get; set; } = default;



        /// <summary>
        /// Returns 0 when no time range has been set.
        /// </summary>
        public long GetBeginTime() => TimeRange?.BeginTime ?? 0L;

        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        public void SetBeginTime(long value) => (TimeRange ??= new TimeRange2()).BeginTime = value;

        public long GetEndTime() => TimeRange?.EndTime ?? 0L;

        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        public void SetEndTime(long value) => (TimeRange ??= new TimeRange2()).EndTime = value;

        /// <summary>
        /// Returns -1, not 0, when no time range has been set.
        /// </summary>
        public int GetTradeDate() => TimeRange?.TradeDate ?? -1;

        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        public void SetTradeDate(int value) => (TimeRange ??= new TimeRange2()).TradeDate = value;

        /// <summary>Gets or sets the time range.</summary>
        /// <value>The time range.</value>
        [CanBeNull]
        public IBaseTimeRange TimeRange { get; set; } = default;
    }
}
