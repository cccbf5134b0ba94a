/*
 * Walks a WPF logical tree to collect nodes of a requested type: the descendants of a root, the
 * ancestors of an object, or Widget-kind descendants. Results are IEnumerable sequences, and the
 * class constraint allows any reference type, interfaces included.
 */
using System.Collections.Generic;
using System.Windows;

namespace Weldalio.Context.Tools
{
    public interface ILogicTreeHelper : IWeldalioInterface
    {
        /// <summary>
        /// 检测指定对象的所有逻辑树节点
        /// </summary>
        IEnumerable<T> FindLogicChildren<T>(DependencyObject root_object) where T : class;

        /// <summary>
        /// 检测指定对象的所有逻辑树父节点
        /// </summary>
        /// <returns>逻辑父节点</returns>
        IEnumerable<T> FindLogicParents<T>(DependencyObject obj) where T : class;

        /// <summary>
        /// 检测指定对象的所有Widget类型的逻辑树节点
        /// </summary>
        IEnumerable<T> FindLogicWigetChildren<T>(DependencyObject root_object) where T : class;

    }
}
