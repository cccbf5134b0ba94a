using System.Collections.Generic;
using Weldalio.Util;
using Weldalio.Sdk.Util;
using System.Windows;

namespace Weldalio.Context.Tools
{
    using Weldalio.Sdk;
    /// <summary>
    /// 将功能还原到系统sdk中
    /// </summary>
    class LogicTreeHelper : Singleton<LogicTreeHelper>, ILogicTreeHelper
    {
        /// <summary>
        /// 查找指定类型子节点的集合
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="root_object"></param>
        /// <returns></returns>
        public IEnumerable<T> FindLogicChildren<T>(DependencyObject root_object) where T : class
        {
            // These search the logical tree. The visual tree is searched in VisualTreeHelper and
            // can give different results.
            return Weldalio.Sdk.Util.LogicTreeHelpers.FindLogicChildren<T>(root_object);
        }

        /// <summary>
        /// 查找父节点，找到返回父节点，未找到返回null
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public IEnumerable<T> FindLogicParents<T>(DependencyObject obj) where T : class
        {
            // Returns a sequence, not a single parent.
            return Weldalio.Sdk.Util.LogicTreeHelpers.FindLogicParents<T>(obj);
        }

        /// <summary>
        /// 查找子节点
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="root_object"></param>
        /// <returns></returns>
        public IEnumerable<T> FindLogicWigetChildren<T>(DependencyObject root_object) where T : class
        {
            // Forwards to FindLogicWigetChildren in LogicTreeHelpers, which is a different member
            // from FindLogicChildren.
            return Weldalio.Sdk.Util.LogicTreeHelpers.FindLogicWigetChildren<T>(root_object);
        }
    }
}
