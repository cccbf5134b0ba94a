using System.IO;
using System.IO.Compression;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Xunit;

namespace Weldalio.Tests.Modules
{
    /// <summary>
    /// The version check's (065) rules: which release is newer, and the update package laid into
    /// the new version's folder.
    /// </summary>
    public class CheckVersionUpdateTests
    {
        [Theory]
        [InlineData("5.10.0.0", "5.9.9.9", 1)]
        [InlineData("5.6", "5.6.0.0", 0)]
        [InlineData("5.6.0.0", "5.6.0.1", -1)]
        [InlineData("", "1.0", -1)]
        public void ReleasesCompareAsNumbersPartByPart(string latest, string running, int sign)
        {
            Assert.Equal(sign, System.Math.Sign(application.compare_version(latest, running)));
        }

        [Fact]
        public void ThePackageIsExtractedOverTheOldFilesAndABadPackageFails()
        {
            string root = Path.Combine(Path.GetTempPath(), "test_update_" + System.Guid.NewGuid().ToString("N"));
            string target = Path.Combine(root, "5.7.0.0");
            string zip = Path.Combine(root, "5.7.0.0.zip");
            Directory.CreateDirectory(Path.Combine(target, "bin"));
            File.WriteAllText(Path.Combine(target, "bin", "a.txt"), "old");
            using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            {
                using (var writer = new StreamWriter(archive.CreateEntry("bin/a.txt").Open()))
                    writer.Write("new");
                using (var writer = new StreamWriter(archive.CreateEntry("bin/users/b.xml").Open()))
                    writer.Write("<users/>");
            }
            try
            {
                Assert.True(Helpers.Extract_all(target, zip));
                Assert.Equal("new", File.ReadAllText(Path.Combine(target, "bin", "a.txt")));
                Assert.Equal("<users/>", File.ReadAllText(Path.Combine(target, "bin", "users", "b.xml")));

                File.WriteAllText(zip, "not a zip");
                Assert.False(Helpers.Extract_all(target, zip));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
