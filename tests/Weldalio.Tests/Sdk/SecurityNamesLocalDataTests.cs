using System;
using System.IO;
using System.Linq;
using System.Text;
using Weldalio.New.Internals;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    public class SecurityNamesLocalDataTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "weldalio-names-" + Guid.NewGuid().ToString("N"));

        public void Dispose() => Directory.Delete(dir, true);

        [Fact]
        public void NamesAreFoundByCodeNameOrPinyinInitials()
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "names.ini"),
                "[USHA]\r\nConfigVer=3\r\n600000=浦发银行|x\r\n601318=中国平安|x\r\n", Encoding.GetEncoding(936));
            var names = new SecurityNamesLocalData();
            names.LoadFromDirectory(dir);

            // typed initials: the first letter of each character's reading
            string initials = string.Concat("中国平安".Select(c => NPinyin.Pinyin.GetPinyin(c, false)[0]));
            var byInitials = names.Search(initials, 10).ToList();
            Assert.Equal("601318", Assert.Single(byInitials).upper_code);
            Assert.True(byInitials[0].is_full_match);
            Assert.Equal(new[] { "600000", "601318" }, names.Search("60", 10).Select(r => r.upper_code));
            // a partial match after a full one is no full match
            Assert.False(Assert.Single(names.Search("6013", 10)).is_full_match);
            Assert.Empty(names.Search("ConfigVer", 10));
        }
    }
}
