/*
 * Walks the WPF logical tree to collect elements of a requested type, either down through
 * descendants or up through ancestors. The two downward searches are lazy iterators: each yields a
 * matching node before that node's descendants, so results come in depth-first pre-order and the
 * tree is read only as the caller enumerates. They differ in where they stop descending. The
 * upward search builds its full list eagerly, nearest ancestor first.
 */
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk.Util
{
    /// <summary>
    /// 逻辑树帮助类
    /// </summary>
    public class LogicTreeHelpers
    {
        private LogicTreeHelpers() { }

        /// <summary>
        /// 查找children中所有的WIDGET
        /// </summary>
        /// <param name="root_object"></param>
        /// <returns></returns>
        public static IEnumerable<T> FindLogicChildren<T>(DependencyObject root_object) where T : class
        {
            if (root_object != null)
            {
                foreach (Object child_raw in LogicalTreeHelper.GetChildren(root_object))
                {
                    // Logical children can be plain objects such as strings, so only
                    // DependencyObject children are tested and walked.
                    if (child_raw is DependencyObject)
                    {
                        DependencyObject child = (DependencyObject)child_raw;
                        if (child != null && child is T)
                            yield return child as T;

                        // A sealed member is still returned above if it matches T, but its subtree
                        // is not searched. Every other node is recursed into, whether or not it is
                        // a T.
                        if (!(child is ILogicSealMember && (child as ILogicSealMember).isLogicSealMember))
                        {
                            foreach (var ele in FindLogicChildren<T>(child))
                                yield return ele;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 查找父容器
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static IEnumerable<T> FindLogicParents<T>(DependencyObject obj) where T : class
        {
            // LogicalTreeHelper.GetParent(obj) 这个方法总报错不知道为什么
            try
            {
                var resultList = new List<T>();
                var parentObj = LogicalTreeHelper.GetParent(obj);
                if (parentObj != null && parentObj is T)
                {
                    resultList.Add(parentObj as T);
                    var parents = FindLogicParents<T>(parentObj);
                    if (parents != null)
                        resultList.AddRange(parents);

                }
                else if (parentObj != null)
                {
                    var parents = FindLogicParents<T>(parentObj);
                    if (parents != null)
                        resultList.AddRange(parents);
                }

                return resultList;
            }
            catch (Exception)
            {
                // Any exception in the chain returns null instead of a list, so callers must check
                // for null. When a deeper recursive call fails, the level above skips its null
                // result and keeps only the ancestors found before that point.
                return null;
            }
        }

        /// <summary>
        /// 查找children中所有的WIDGET(不包括嵌套的DataGrid的子控件)
        /// </summary>
        /// <param name="root_object"></param>
        /// <returns></returns>
        public static IEnumerable<T> FindLogicWigetChildren<T>(DependencyObject root_object) where T : class
        {
            if (root_object != null)
            {
                foreach (Object child_raw in LogicalTreeHelper.GetChildren(root_object))
                {
                    if (child_raw is DependencyObject)
                    {
                        DependencyObject child = (DependencyObject)child_raw;
                        // A DataGrid child is skipped together with its whole subtree, so a
                        // DataGrid is never returned, even when T is DataGrid.
                        if (child != null && child is DataGrid)
                            continue;

                        if (child != null && child is T)
                            yield return child as T;

                        {
                            foreach (var ele in FindLogicWigetChildren<T>(child))
                                yield return ele;
                        }
                    }
                }
            }
        }
    }
}
