using System;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Util;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    public class PasswordExpiryTests
    {
        [Fact]
        public void AnExpiryTimestampInThePastExpiresThePasswordAndDropsTheSavedOne()
        {
            string past = converter.to_timestamp(DateTime.Now.AddDays(-1)).ToString();
            string future = converter.to_timestamp(DateTime.Now.AddDays(1)).ToString();

            Assert.True(LoginHelpers.IsPasswordExpired(past));
            Assert.False(LoginHelpers.IsSavedPassword(past));
            Assert.False(LoginHelpers.IsPasswordExpired(future));
            Assert.True(LoginHelpers.IsSavedPassword(future));
            // "0" and empty never expire; "0" does not keep a saved password.
            Assert.False(LoginHelpers.IsPasswordExpired("0"));
            Assert.False(LoginHelpers.IsSavedPassword("0"));
            Assert.True(LoginHelpers.IsSavedPassword(""));
        }

        [Fact]
        public void AGivenZoneIsSecondsWestOfUtcWithAnHourMoreInSummerTime()
        {
            Assert.Equal(new DateTime(1970, 1, 1, 8, 0, 0), converter.to_datetime(0, -28800));
            Assert.Equal(new DateTime(1970, 1, 1, 9, 0, 0), converter.to_datetime(0, -28800, true));
            Assert.Equal(new DateTime(2020, 1, 1, 0, 0, 0), converter.to_datetime(1577808000, -8 * 3600, false));
        }
    }
}
