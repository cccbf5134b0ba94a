using System;
using System.IO;
using Product.B2B.NormeVik;
using Xunit;

namespace Weldalio.Tests.Products
{
    /// <summary>
    /// The editions' start-up notice shows once a day: the day it showed is kept in the user's
    /// records, so a later start that day (another run, reading the same records) leaves it.
    /// </summary>
    public class B2BNoticeTests
    {
        [Fact]
        public void StartUpNoticeIsDueOnceADayAcrossRuns()
        {
            var records = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "NormeVikNotice.xml");
            var day = new DateTime(2026, 3, 2, 9, 30, 0);

            Assert.True(new NormeVikNotice(records).TakeDue(day));
            Assert.True(File.Exists(records));

            var next_run = new NormeVikNotice(records);
            Assert.False(next_run.TakeDue(day.AddHours(5)));
            Assert.True(next_run.TakeDue(day.AddDays(1)));
            Assert.False(new NormeVikNotice(records).TakeDue(day.AddDays(1)));
        }
    }
}
