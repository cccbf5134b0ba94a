using System.IO;
using System.Linq;
using Weldalio.Core.Protocols;
using Xunit;

namespace Weldalio.Tests.Quotes
{
    public class SecurityNamesSearchTests
    {
        [Fact]
        public void NamesLoadedFromAFolderAreFoundByCodeNameAndPinyinInitials()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try
            {
                File.WriteAllBytes(Path.Combine(folder, "names_sh.ini"), WeldalioHelper.GbkEncoding.GetBytes("[names]\nConfigVer=20261213\n600000=浦发银行|PFYH\n600036=招商银行|ZSYH\n"));
                File.WriteAllBytes(Path.Combine(folder, "names_sz.ini"), WeldalioHelper.GbkEncoding.GetBytes("[names]\n000001=平安银行|PAYH\n"));

                var names = SecurityNamesData.LoadFromDirectory(folder);

                Assert.True(names.IsLoaded);
                var byInitials = names.Search("pf", 10).ToList();
                Assert.Equal("浦发银行", Assert.Single(byInitials).SecurityName);
                Assert.False(byInitials[0].is_full_match);
                // found by name, ordered by code; the version key is no security
                Assert.Equal(new[] { "000001", "600000", "600036" }, names.Search("银行", 10).Select(i => i.upper_code));
                Assert.Empty(names.Search("CONFIGVER", 10).ToList());
                var byCode = Assert.Single(names.Search("600036", 10).ToList());
                Assert.True(byCode.is_full_match);
                Assert.False(Assert.Single(names.Search("60003", 10).ToList()).is_full_match);
                Assert.Equal("600036", byCode.security.Code.ToString());
                Assert.Single(names.Search("6000", 1));   // at most the count asked for
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
