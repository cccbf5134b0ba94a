using System.Collections.Generic;
using Weldalio.CompositeControl.WatchAssist;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    public class NotifyPropertyChangedTests
    {
        [Fact]
        public void ASetterStoresAndNotifiesOnlyWhenTheValueChanges()
        {
            var item = new CheckBoxItemModel();
            var changed = new List<string>();
            int checkedEvents = 0;
            item.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            item.ItemCheckedEvent += i => checkedEvents++;

            item.IsChecked = true;
            item.IsChecked = true;
            item.Name = "Rise";

            Assert.Equal(true, item.IsChecked);
            Assert.Equal("Rise", item.Name);
            Assert.Equal(new[] { "IsChecked", "Name" }, changed);
            Assert.Equal(2, checkedEvents);
        }
    }
}
