using System;
using System.IO;
using Weldalio.Widgets;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// The indicator store's install over a clashing name (108 Card.OpenZhuFuDialog): the user's own
    /// file is renamed aside (IndexFileTools.RenameFileHelper) before the store's copy overwrites it.
    /// </summary>
    public class IndicatorRenameTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "test_rename_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void A_rename_onto_an_existing_name_fails_and_keeps_both_files()
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "MACD.py"), "mine");
            File.WriteAllText(Path.Combine(dir, "MACD2.py"), "other");

            Assert.False(IndexFileTools.RenameFileHelper(dir, "MACD", "MACD2"));
            Assert.Equal("mine", File.ReadAllText(Path.Combine(dir, "MACD.py")));
            Assert.Equal("other", File.ReadAllText(Path.Combine(dir, "MACD2.py")));

            Assert.True(IndexFileTools.RenameFileHelper(dir, "MACD", "MACD3"));
            Assert.Equal("mine", File.ReadAllText(Path.Combine(dir, "MACD3.py")));
        }
    }
}
