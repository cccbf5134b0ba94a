/*
 * Exposes four string lists as dependency properties that the control's markup can bind to, and
 * fills them before the markup loads. Each list starts with its own distinct first entry, followed
 * by the same three shared entries.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk.Monitor
{
    /// <summary>
    /// ControlDisplayButton.xaml 的交互逻辑
    /// </summary>
    public partial class ControlDisplayButton : UserControl
    {
        /// <summary>
        /// Registered without metadata, so each property is null until the constructor assigns it.
        /// Assigning a new list through the wrapper raises the change notification that bindings
        /// rely on, but adding to an existing list does not.
        /// </summary>
        public static readonly DependencyProperty DataFirstListProperty = DependencyProperty.Register("DataFirstList", typeof(List<string>), typeof(ControlDisplayButton));
        public static readonly DependencyProperty DataSecondListProperty = DependencyProperty.Register("DataSecondList", typeof(List<string>), typeof(ControlDisplayButton));
        public static readonly DependencyProperty DropDownFirstListProperty = DependencyProperty.Register("DropDownFirstList", typeof(List<string>), typeof(ControlDisplayButton));
        public static readonly DependencyProperty DropDownSecondListProperty = DependencyProperty.Register("DropDownSecondList", typeof(List<string>), typeof(ControlDisplayButton));

        public List<string> DataFirstList
        {
            get => (List<string>)GetValue(DataFirstListProperty);
            set => SetValue(DataFirstListProperty, value);
        }

        public List<string> DataSecondList
        {
            get => (List<string>)GetValue(DataSecondListProperty);
            set => SetValue(DataSecondListProperty, value);
        }

        public List<string> DropDownFirstList
        {
            get => (List<string>)GetValue(DropDownFirstListProperty);
            set => SetValue(DropDownFirstListProperty, value);
        }

        public List<string> DropDownSecondList
        {
            get => (List<string>)GetValue(DropDownSecondListProperty);
            set => SetValue(DropDownSecondListProperty, value);
        }

        public ControlDisplayButton()
        {
            // The lists are assigned before InitializeComponent, so bindings created while the
            // XAML loads read filled lists rather than null. Each instance gets its own List
            // objects, so changing one control's items leaves other instances untouched.
            DataFirstList = new List<string>() { "下拉框1", "日线", "周线", "月线" };
            DataSecondList = new List<string>() { "下拉框2", "日线", "周线", "月线" };
            DropDownFirstList = new List<string>() { "下拉菜单1", "日线", "周线", "月线" };
            DropDownSecondList = new List<string>() { "下拉菜单2", "日线", "周线", "月线" };

            InitializeComponent();
        }
    }
}
