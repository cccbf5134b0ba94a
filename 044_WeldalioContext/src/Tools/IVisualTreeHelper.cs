/*
 * Searches a WPF visual tree from a root: the first or all children of a type, a child by name,
 * whether a FrameworkElement type exists, the last focusable control, Widget-kind children, and
 * ancestors of a type.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Context.Tools
{
    /// <summary>
    /// 可视树帮助
    /// </summary>
    public interface IVisualTreeHelper : IWeldalioInterface
    {
        T GetFirstVisualChild<T>(DependencyObject root_object) where T : class;

        /// <summary>
        /// Constrained to Visual, unlike the DependencyObject-based lookups, so it starts from a
        /// Visual parent.
        /// </summary>
        T GetVisualChild<T>(Visual parent) where T : Visual;

        IEnumerable<T> FindVisualChildren<T>(DependencyObject root_object) where T : class;

        /// <summary>
        /// 在子集控件里查找指定名称的控件
        /// </summary>
        T FindVisualChild<T>(DependencyObject dep, string name) where T : class;

        /// <summary>
        /// 检测某个控件可视树中是否存在某类型的控件
        /// </summary>
        bool IsChildExisted<T>(DependencyObject root_object) where T : FrameworkElement;

        /// <summary>
        /// 拿到最后一个可聚焦控件
        /// </summary>
        UIElement FindFocusableControl(DependencyObject root_object);

        /// <summary>
        /// 检测指定对象的所有Widget类型的视觉树节点
        /// </summary>
        IEnumerable<T> FindVisualWigetChildren<T>(DependencyObject root_object) where T : class;

        IEnumerable<T> FindVisualParents<T>(DependencyObject obj) where T : class;


        /// <summary>
        /// Results go into the caller's list passed by ref, so the method may add to it or replace
        /// the list itself.
        /// </summary>
        void FindChildControl<T>(DependencyObject dependencyObject, ref List<T> list) where T : DependencyObject;

    }
}
