using System;
using System.IO;
using System.Linq;
using Module.NotificationCenter;
using Weldalio.Context.Misc;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Modules
{
    /// <summary>
    /// 083's message center: a stock warning the manager stores lands in the group the center shows as
    /// its Stock kind, and that group's clear (the group's own clear button) empties it.
    /// </summary>
    public class NotificationCenterGroupsTests
    {
        // The manager's own constructor joins its folder to the program's folder with a Windows
        // separator; here it is made without it and loads from a folder of the test's.
        private class Manager : NotificationManager
        {
            public string Folder => directory;

            public static Manager In(string folder)
            {
                var manager = (Manager)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(Manager));
                manager.ListDataList = new System.Collections.Generic.List<GroupNotifyData>();
                manager.directory = folder;
                manager.FilePath = Path.Combine(folder, "NotifInfos.xml");
                manager.Load();
                return manager;
            }
        }

        [Fact]
        public void StockWarningIsInTheStockGroupUntilThatGroupIsCleared()
        {
            var manager = Manager.In(Path.Combine(Path.GetTempPath(), "notify" + Guid.NewGuid().ToString("N")));
            try
            {
                Assert.False(manager.HasMessage());
                var warning = new NotifyData(NotificationTypes.StockWarn, "", "600000 高于10元", "", "2026/01/01 09:30:00");
                manager.SaveItemData(warning);

                Assert.Same(warning, Assert.Single(manager.GetDataList((int)NotificationType.Stock)));
                Assert.Empty(manager.GetDataList((int)NotificationType.Event));

                manager.RemoveGroup((int)NotificationType.Stock);
                Assert.False(manager.HasMessage());
            }
            finally
            {
                Directory.Delete(manager.Folder, true);
            }
        }

        [Fact]
        public void StoredItemWithoutItsAttributesReloadsEachGroupOnce()
        {
            var folder = Path.Combine(Path.GetTempPath(), "notify" + Guid.NewGuid().ToString("N"));
            Manager.In(folder);
            // A last group whose item lacks its attributes fails the load after the earlier
            // groups are read.
            var bytes = File.ReadAllBytes(Path.Combine(folder, "NotifInfos.xml"));
            var end = System.Text.Encoding.ASCII.GetBytes("</weldalio>");
            int at = bytes.Length - end.Length;
            while (!bytes.Skip(at).Take(end.Length).SequenceEqual(end))
                at--;
            var bad = System.Text.Encoding.ASCII.GetBytes("<bad><item /></bad>");
            File.WriteAllBytes(Path.Combine(folder, "NotifInfos.xml"), bytes.Take(at).Concat(bad).Concat(bytes.Skip(at)).ToArray());
            try
            {
                var groups = Manager.In(folder).ListDataList;
                Assert.Equal(groups.Select(g => g.GropuType).Distinct().Count(), groups.Count);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
