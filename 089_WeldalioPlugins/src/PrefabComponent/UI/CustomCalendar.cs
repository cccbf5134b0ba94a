using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using PrefabComponent.Business;

namespace PrefabComponent.UI
{
    /// <summary>
    /// A day picker over its DataContext's CustomCalendarViewModel: the days it offers, the picked one selected.
    /// </summary>
    public class CustomCalendar : UserControl
    {
        public CustomCalendar()
        {
            var days = new ComboBox { ItemStringFormat = "yyyy-MM-dd", MinWidth = 100 };
            days.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(CustomCalendarViewModel.OptionalDateTimes)));
            days.SetBinding(Selector.SelectedItemProperty, new Binding(nameof(CustomCalendarViewModel.SelectedDate)) { Mode = BindingMode.TwoWay });
            Content = days;
        }
    }
}
