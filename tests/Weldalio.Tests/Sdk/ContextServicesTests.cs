using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Biz.Request;
using Weldalio.Sdk.Internals;
using Weldalio.Util;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>The services the context registers: real-time fields, cookies, appearance settings, times.</summary>
    public class ContextServicesTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "weldalio-ctx-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }

        private class Source : IFieldRquestInterface
        {
            public Field[] Serves;
            public bool Fails;
            public List<Field> Asked = new List<Field>();

            public bool IsFilter(Field field) => Serves.Contains(field);

            public Task<Dictionary<Security, Dictionary<Field, object>>> GetFieldData(List<Security> Codes, List<Field> fields)
            {
                Asked.AddRange(fields);
                return Task.FromResult(Fails ? null : Codes.ToDictionary(c => c, c => fields.ToDictionary(f => f, f => (object)(c.Code.ToString() + f.FieldID))));
            }
        }

        [Fact]
        public async Task EachFieldIsAskedOfTheFirstSourceServingItAndTheRepliesAreJoined()
        {
            var security = new Security("USHA600000");
            var failing = new Source { Serves = new Field[] { QuoteFields.high }, Fails = true };
            var first = new Source { Serves = new Field[] { QuoteFields.open, QuoteFields.high } };
            var second = new Source { Serves = new Field[] { QuoteFields.open, QuoteFields.close } };
            var fields = new List<Field> { QuoteFields.open, QuoteFields.close, QuoteFields.high };

            var result = await RealTimeDataRequest.RequestRealTimeDataAsync(new List<IFieldRquestInterface> { failing, first, second }, new List<Security> { security }, fields);

            Assert.Equal(new Field[] { QuoteFields.high }, failing.Asked);
            Assert.Equal(new Field[] { QuoteFields.open }, first.Asked);
            Assert.Equal(new Field[] { QuoteFields.close }, second.Asked);
            Assert.Empty(fields);
            Assert.Equal(new Field[] { QuoteFields.open, QuoteFields.close }, result[security].Keys);
            Assert.Null(await RealTimeDataRequest.RequestRealTimeDataAsync(new List<IFieldRquestInterface> { first }, new List<Security>(), fields));
        }

        [Fact]
        public void CookiesAreSentToTheHostOfTheServiceOnly()
        {
            var container = UGCHelpers.MakeCookieContainer("userid=7; ticket=a=b;;broken", "https://data.example/api/v1?x=1");
            var sent = container.GetCookies(new Uri("https://data.example/other")).Cast<Cookie>().ToDictionary(c => c.Name, c => c.Value);

            Assert.Equal(new Dictionary<string, string> { ["userid"] = "7", ["ticket"] = "a=b" }, sent);
            Assert.Empty(container.GetCookies(new Uri("https://elsewhere.example/")));
            Assert.Equal(0, UGCHelpers.MakeCookieContainer("userid=7", string.Empty).Count);
        }

        [Fact]
        public void AppearanceSettingsAreKeptForTheNextStart()
        {
            var theme = new ThemeManager(Path.Combine(dir, "theme.ini"));
            Assert.Equal("ThemeClassic", theme.GetValue(ThemeConfigKeys.ThemeName));
            Assert.Equal(string.Empty, theme.GetValue(ThemeConfigKeys.WaterEffect));
            theme.SetValue(ThemeConfigKeys.ThemeName, "ThemeLight");
            Assert.Equal("ThemeLight", new ThemeManager(Path.Combine(dir, "theme.ini")).GetValue(ThemeConfigKeys.ThemeName));

            var language = new LanguageManager(Path.Combine(dir, "language.ini"));
            Assert.Equal(string.Empty, language.GetValue(LanguageConfigKeys.BaseFontSize));
            language.WriteValue(LanguageConfigKeys.BaseFontSize, "14");
            Assert.Equal("14", language.GetValue(LanguageConfigKeys.BaseFontSize));
            Assert.Equal("14", new LanguageManager(Path.Combine(dir, "language.ini")).GetValue(LanguageConfigKeys.BaseFontSize));
        }

        [Fact]
        public void PackedMinuteTimesConvertBothWays()
        {
            var time = new DateTime(2018, 7, 23, 11, 34, 0);
            long packed = TimeHelper.ToGarvitiaTime(time.AddSeconds(23));

            Assert.Equal(time, TimeHelper.FromGarvitiaTime(packed));
            Assert.Equal(20180723113400000L, TimeHelper.FromGarvitiaTimeWithLong(packed));
        }
    }
}
