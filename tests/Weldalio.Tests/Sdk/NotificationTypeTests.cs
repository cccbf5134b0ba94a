using System;
using Weldalio.Context.Misc;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>
    /// The message center's types as B2B's notice manager registers them (a source id that is no
    /// number takes a new id) and as NotificationManager stores their groups (an XML element name).
    /// </summary>
    public class NotificationTypeTests
    {
        [Fact]
        public void RegisteredTypeGetsNewIdAndItsGroupNameReadsBack()
        {
            INotificationTypeManager types = NotificationTypeManager.Instance;
            int id = -1;
            Assert.True(types.RegistNotificationType(ref id, "服务号", null, true));
            Assert.Contains(id, types.KeyList);
            Assert.Equal("服务号", types.GetKeyName(id));
            Assert.False(types.RegistNotificationType(ref id, "again", null, false));

            var manager = NotificationTypeManager.Instance;
            Assert.Equal(id, manager.StringToType(manager.TypeToString(id)));
            Assert.Equal(NotificationTypes.StockWarn, manager.StringToType(manager.TypeToString(NotificationTypes.StockWarn)));
            Assert.Equal(NotificationTypes.None, manager.StringToType("weldalio"));
        }

        [Fact]
        public void NoticeStaysWhileItsValidSecondsLast()
        {
            var types = NotificationTypeManager.Instance;
            var timed = new NotifyData(NotificationTypes.StockWarn, "", "600000 高于10元", "", "2026/01/01 09:30:00", "none", "60");
            var open = new NotifyData(NotificationTypes.StockWarn, "", "600000 高于10元", "", "2026/01/01 09:30:00");
            Assert.True(types.IsValidity(timed, DateTime.Now.AddSeconds(-30)));
            Assert.False(types.IsValidity(timed, DateTime.Now.AddSeconds(-90)));
            Assert.True(types.IsValidity(open, DateTime.Now.AddDays(-30)));
        }
    }
}
