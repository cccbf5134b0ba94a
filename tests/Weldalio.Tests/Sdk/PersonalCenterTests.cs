using System;
using System.Collections.Generic;
using System.IO;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    public class PersonalCenterTests : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), "weldalio-pc-" + Guid.NewGuid().ToString("N"), "personal_center.json");

        public void Dispose()
        {
            if (Directory.Exists(Path.GetDirectoryName(file)))
            {
                Directory.Delete(Path.GetDirectoryName(file), true);
            }
        }

        [Fact]
        public void SettingsAreKeptForTheNextSessionAndUnsetKeysReadAsBadValue()
        {
            var first = new personal_center(file);
            var changed = new List<string>();
            first.ConfigChanged += (key, value) => changed.Add(key + "=" + value);
            Assert.Equal(personal_center.bad_value, first.GetValue("lock_candle_zoom/config_index"));
            Assert.True(first.GetBoolValue("blocks/showmyposition", true));

            Assert.True(first.SetValue("lock_candle_zoom/config_index", "42"));
            Assert.False(first.SetValue("lock_candle_zoom/config_index", "42"));
            first.SetBoolValue("blocks/showmyposition", false);

            var next = new personal_center(file);
            Assert.Equal("42", next.GetValue("lock_candle_zoom/config_index"));
            Assert.False(next.GetBoolValue("blocks/showmyposition", true));
            Assert.Equal(new[] { "lock_candle_zoom/config_index=42" }, changed);
        }

        [Fact]
        public void LayoutButtonsAreAddedOnceAndRemovedFromThePageList()
        {
            var center = new personal_center(file);
            const string key = "layout_set/layout_btn_state/SHSZ/candle_index";
            Assert.Equal(string.Empty, center.GetLayoutValue("SHSZ", "candle_index"));

            Assert.True(center.SetLayoutValue(key, "MACD", "true"));
            Assert.True(center.SetLayoutValue(key, "KDJ", "true"));
            Assert.False(center.SetLayoutValue(key, "MACD", "true"));
            Assert.Equal("MACD,KDJ", center.GetLayoutValue("SHSZ", "candle_index"));

            Assert.True(center.SetLayoutValue(key, "MACD", "false"));
            Assert.False(center.SetLayoutValue(key, "RSI", "false"));
            Assert.Equal("KDJ", center.GetLayoutValue("SHSZ", "candle_index"));
        }
    }
}
