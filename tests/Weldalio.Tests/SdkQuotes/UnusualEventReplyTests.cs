using System;
using System.Collections.Generic;
using System.Reflection;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using UnusualEventReplyDataItem = Weldalio.Sdk.Quotes.UnusualEventReplyDataItem;
using Xunit;

namespace Weldalio.Tests.SdkQuotes
{
    /// <summary>
    /// The old SDK's unusual-event reply (015's watch assistant): a server event record becomes an item
    /// timed by its microsecond stamp, whose values the widget finds under its own field names.
    /// </summary>
    public class UnusualEventReplyTests
    {
        [Fact]
        public void AnEventRecordIsTimedByItsStampAndKeyedByItsFields()
        {
            var record = new Dictionary<Field, object>
            {
                { QuoteFields.time_stamp, 1700000000123456L },
                { QuoteFields.unusual_type, 5 },
                { QuoteFields.full_code, "USHA600000" },
            };
            var item = (UnusualEventReplyDataItem)typeof(UnusualEventReplyDataItem)
                .GetMethod("FromRecord", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { record });

            Assert.Equal(new DateTime(2023, 11, 14, 22, 13, 20, DateTimeKind.Utc).AddTicks(1234560).ToLocalTime(), item.date_time);
            Assert.True(item.field_values.TryGetValue(QuoteField.unusual_type, out var type));
            Assert.Equal(5, type.ValueAs<int>());
            Assert.Equal("USHA600000", item.field_values[QuoteField.full_code].ValueAs<string>());
        }
    }
}
