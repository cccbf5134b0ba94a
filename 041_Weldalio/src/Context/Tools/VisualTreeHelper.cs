using System.Collections.Generic;
using System.Windows.Media;
using Weldalio.Util;
using Weldalio.Sdk.Util;
using System.Windows;

namespace Weldalio.Context.Tools
{
    using Weldalio.Sdk;
    /// <summary>
    /// 将功能还原到系统sdk中
    /// </summary>
    class VisualTreeHelper : Singleton<VisualTreeHelper>, IVisualTreeHelper
    {
        /// <summary>
        /// 获取指定类型的类变量
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="root_object"></param>
        /// <returns></returns>
        public T GetFirstVisualChild<T>(DependencyObject root_object) where T : class
        {
            // This class has the same name as System.Windows.Media.VisualTreeHelper. Inside this
            // namespace it hides the WPF type.
            return Weldalio.Sdk.Util.VirtualTreeHelpers.GetFirstVisualChild<T>(root_object);
        }

        /// <summary>
        /// 获取第一个子节点
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent">父类元素</param>
        /// <returns>子类指定类型元素</returns>
        public T GetVisualChild<T>(Visual parent) where T : Visual
        {
            // Takes a Visual and T must be a Visual, unlike the DependencyObject overloads around
            // it.
            return Weldalio.Sdk.Util.VirtualTreeHelpers.GetVisualChild<T>(parent);
        }

        /// <summary>
        /// 查找指定类型子节点的集合
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="root_object"></param>
        /// <returns></returns>
        public IEnumerable<T> FindVisualChildren<T>(DependencyObject root_object) where T : class
        {
            return Weldalio.Sdk.Util.VirtualTreeHelpers.FindVisualChildren<T>(root_object);
        }

        /// <summary>
        /// 查找指定名称的子节点
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dep"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public T FindVisualChild<T>(DependencyObject dep, string name) where T : class
        {
            // This one goes to CommonHelpers, not VirtualTreeHelpers, and matches by name as well
            // as by type.
            return Weldalio.Sdk.CommonHelpers.FindVisualChild<T>(dep, name);
        }

        /// <summary>
        /// 判断子节点是否存在
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="root_object"></param>
        public bool IsChildExisted<T>(DependencyObject root_object) where T : FrameworkElement
        {
            // T must be a FrameworkElement here.
            return Weldalio.Sdk.Util.VirtualTreeHelpers.IsChildExisted<T>(root_object);
        }

        /// <summary>
        /// 查找一个可以获取焦点的子元素，如果没有则返回空
        /// </summary>
        /// <param name="root_object"></param>
        /// <returns></returns>
        public UIElement FindFocusableControl(DependencyObject root_object)
        {
            // Returns a UIElement.
            return Weldalio.Sdk.Util.VirtualTreeHelpers.FindFocusableControl(root_object);
        }

        /// <summary>
        /// 查找子节点
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="root_object"></param>
        /// <returns></returns>
        public IEnumerable<T> FindVisualWigetChildren<T>(DependencyObject root_object) where T : class
        {
            return Weldalio.Sdk.Util.VirtualTreeHelpers.FindVisualWigetChildren<T>(root_object);
        }

        /// <summary>
        /// 查找父节点，找到返回父节点，未找到返回null
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public IEnumerable<T> FindVisualParents<T>(DependencyObject obj) where T : class
        {
            // Returns a sequence.
            return Weldalio.Sdk.Util.VirtualTreeHelpers.FindVisualParents<T>(obj);
        }

        /// <summary>
        /// 查找子节点
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dependencyObject"></param>
        /// <param name="list"></param>
        public void FindChildControl<T>(DependencyObject dependencyObject, ref List<T> list) where T : DependencyObject
        {
            // list is passed by ref and is filled in by the SDK helper (020 builds the older VirtualTreeHelpers without it).
            Weldalio.Sdk.Helpers.FindChildControl(dependencyObject, ref list);
        }
    }
}
