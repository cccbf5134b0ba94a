/*
 * Holds four string lists as dependency properties, two for drop-down boxes and two for drop-down
 * menus, so the control's markup can bind to them. The constructor fills all four before the
 * markup loads. Each property is exposed through a plain CLR wrapper that casts the stored value
 * back to List<string>.
 */
using Weldalio.UI.Attach;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace WelmeVan
{
    public partial class ControlDisplayButton : UserControl
    {
        /// <summary>
        /// Registered without metadata, so the default value is null until the constructor assigns
        /// a list.
        /// </summary>
        public static readonly DependencyProperty DataFirstListProperty =
            DependencyProperty.Register(nameof(DataFirstList), typeof(List<string>), typeof(ControlDisplayButton));

        public List<string> DataFirstList
        {
            get => (List<string>)GetValue(DataFirstListProperty);
            set => SetValue(DataFirstListProperty, value);
        }

        public static readonly DependencyProperty DataSecondListProperty =
            DependencyProperty.Register(nameof(DataSecondList), typeof(List<string>), typeof(ControlDisplayButton));

        public List<string> DataSecondList
        {
            get => (List<string>)GetValue(DataSecondListProperty);
            set => SetValue(DataSecondListProperty, value);
        }

        public static readonly DependencyProperty DropDownFirstListProperty =
            DependencyProperty.Register(nameof(DropDownFirstList), typeof(List<string>),
                typeof(ControlDisplayButton));

        public List<string> DropDownFirstList
        {
            get => (List<string>)GetValue(DropDownFirstListProperty);
            set => SetValue(DropDownFirstListProperty, value);
        }

        public static readonly DependencyProperty DropDownSecondListProperty =
            DependencyProperty.Register(nameof(DropDownSecondList), typeof(List<string>),
                typeof(ControlDisplayButton));

        public List<string> DropDownSecondList
        {
            get => (List<string>)GetValue(DropDownSecondListProperty);
            set => SetValue(DropDownSecondListProperty, value);
        }

        /// <summary>
        /// 初始化<see cref="ControlDisplayButton"/>的新实例。
        /// </summary>
        public ControlDisplayButton()
        {
            // Each instance gets its own new lists rather than a shared default. They are assigned
            // before InitializeComponent, so markup that reads these properties while loading
            // finds them already filled. Every list starts with its own label entry, followed by
            // the same three entries.
            DataFirstList = new List<string> { "下拉框1", "日线", "周线", "月线" };
            DataSecondList = new List<string> { "下拉框2", "日线", "周线", "月线" };
            DropDownFirstList = new List<string> { "下拉菜单1", "日线", "周线", "月线" };
            DropDownSecondList = new List<string> { "下拉菜单2", "日线", "周线", "月线" };
            InitializeComponent();
        }
    }
}
