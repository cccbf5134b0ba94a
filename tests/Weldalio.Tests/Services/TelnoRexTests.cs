using System;
using System.IO;
using System.Threading;
using Weldalio.Tool;
using Xunit;

namespace Weldalio.Tests.Services
{
    public class TelnoRexTests
    {
        [Fact]
        public void LinesAreWrittenToTheDailyFileWithTimeAndLevel()
        {
            var dir = Path.Combine(Path.GetTempPath(), "telnorex-" + Guid.NewGuid().ToString("N"));
            TelnoRex.LocalFilePath = dir;
            TelnoRex.LogFileName = "weldalio";
            Assert.True(Directory.Exists(dir));

            // the writer thread flushes once the queue is empty
            TelnoRex.Warning("disk nearly full");

            // the file name joins folder and name with '\', as on the program's own platform
            var file = dir + "\\weldalio_" + DateTime.Now.ToString("yyyyMMdd") + ".log";
            string text = "";
            for (int i = 0; i < 100 && !text.Contains("disk nearly full"); i++)
            {
                Thread.Sleep(50);
                if (File.Exists(file))
                {
                    using var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                    text = reader.ReadToEnd();
                }
            }
            Assert.Matches(@"^\[\d\d/\d\d/\d\d \d\d:\d\d:\d\d,\d{3}\] - \[Warning\] - disk nearly full", text);
        }
    }
}
