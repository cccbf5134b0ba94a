using System;
using System.IO;
using System.Reflection;
using Product.B2B;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Sdk;
using Weldalio.Tests.Sdk;
using Xunit;

namespace Weldalio.Tests.Products
{
    /// <summary>
    /// The announcement widgets' records, as AnnouncementManager keeps them (its type holds WPF window fields, which do not
    /// load under Mono, so the test goes to the records it forwards to): the content page's "remind today" choice stays
    /// for the day in the account's records, so a later run reads it, and unticking clears it; an item that the history
    /// widget reports read is read for the next run.
    /// </summary>
    [Collection("SignedInUser")]
    public class B2BAnnouncementTests
    {
        [Fact]
        public void RemindTodayAndReadAreKeptInTheAccountsRecords()
        {
            IAuthToken before = NewProtocol.CurrentToken;
            var token = DispatchProxy.Create<IAuthToken, HotKeyManagerTests.Signed>();
            var account = "announcement" + Guid.NewGuid().ToString("N");
            ((HotKeyManagerTests.Signed)(object)token).Account = account;
            NewProtocol.CurrentToken = token;
            try
            {
                var records = new AnnouncementRecordManager();
                Assert.False(records.IsRemindToday(7));
                records.SetRemindToday(7, true);
                records.SetIsRead(8);
                var next_run = new AnnouncementRecordManager();
                Assert.True(next_run.IsRemindToday(7));
                Assert.False(next_run.IsRemindToday(8));
                Assert.True(next_run.IsRead(8));
                Assert.False(next_run.IsRead(7));
                records.SetRemindToday(7, false);
                Assert.False(new AnnouncementRecordManager().IsRemindToday(7));
            }
            finally
            {
                NewProtocol.CurrentToken = before;
                Directory.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", account), true);
            }
        }

        [Fact]
        public void AnUnreadableRecordFileStartsEmptyRecords()
        {
            IAuthToken before = NewProtocol.CurrentToken;
            var token = DispatchProxy.Create<IAuthToken, HotKeyManagerTests.Signed>();
            var account = "announcement" + Guid.NewGuid().ToString("N");
            ((HotKeyManagerTests.Signed)(object)token).Account = account;
            NewProtocol.CurrentToken = token;
            var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", account);
            try
            {
                Directory.CreateDirectory(Path.Combine(folder, "Announcement"));
                File.WriteAllText(Path.Combine(folder, "Announcement", "AnnouncementInfo.xml"), "<AnnouncementRecordFileInfo><Rec");
                var records = new AnnouncementRecordManager();
                Assert.False(records.IsRead(8));
                records.SetIsRead(8);
                Assert.True(new AnnouncementRecordManager().IsRead(8));
            }
            finally
            {
                NewProtocol.CurrentToken = before;
                Directory.Delete(folder, true);
            }
        }
    }
}
