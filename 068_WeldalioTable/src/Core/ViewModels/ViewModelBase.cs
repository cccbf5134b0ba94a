/*
 * Base class for view models that raise INotifyPropertyChanged. Every SetProperty overload goes
 * through the basic one, which compares the old and new values, stores the new value and raises
 * PropertyChanged. The extra work in the other overloads, a callback or notices for dependent
 * properties, runs only when the value really changed. Each notice runs in order: first the
 * property's own, then the extras.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Weldalio.Table.Core.ViewModels
{
    /// <summary>
    /// ViewModel基础类，为MVVM架构提供属性变化通知功能
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// 属性变化事件
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// 触发属性变化通知
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            // With no subscribers this does nothing. The name comes from CallerMemberName unless
            // the caller passes one.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 设置属性值并触发变化通知
        /// </summary>
        /// <typeparam name="T">属性类型</typeparam>
        /// <param name="field">字段引用</param>
        /// <param name="value">新值</param>
        /// <param name="propertyName">属性名称</param>
        /// <returns>如果值发生变化返回true</returns>
        protected virtual bool SetProperty<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            // EqualityComparer<T>.Default uses IEquatable<T> when T implements it and Equals
            // otherwise. Setting an equal value returns false and raises no event, which stops
            // notification loops.
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            // The field is written before the event is raised, so handlers that read the property
            // see the new value.
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// 设置属性值并执行回调
        /// </summary>
        /// <typeparam name="T">属性类型</typeparam>
        /// <param name="field">字段引用</param>
        /// <param name="value">新值</param>
        /// <param name="onChanged">值变化时的回调</param>
        /// <param name="propertyName">属性名称</param>
        /// <returns>如果值发生变化返回true</returns>
        protected virtual bool SetProperty<T>(ref T field, T value, Action onChanged, [CallerMemberName] string? propertyName = null)
        {
            // The callback runs after PropertyChanged has been raised. A null onChanged is
            // skipped.
            if (SetProperty(ref field, value, propertyName))
            {
                onChanged?.Invoke();
                return true;
            }

            return false;
        }

        /// <summary>
        /// 设置属性值并通知依赖属性变化
        /// </summary>
        /// <typeparam name="T">属性类型</typeparam>
        /// <param name="field">字段引用</param>
        /// <param name="value">新值</param>
        /// <param name="dependentProperties">依赖属性名称数组</param>
        /// <param name="propertyName">属性名称</param>
        /// <returns>如果值发生变化返回true</returns>
        protected virtual bool SetProperty<T>(ref T field, T value, string[] dependentProperties, [CallerMemberName] string? propertyName = null)
        {
            // Dependent names are raised after the main property, in array order. A null array
            // throws only when the value changed, because the loop runs only then.
            if (SetProperty(ref field, value, propertyName))
            {
                // 触发依赖属性的变化通知
                foreach (var dependentProperty in dependentProperties)
                {
                    OnPropertyChanged(dependentProperty);
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// 通知多个属性变化
        /// </summary>
        /// <param name="propertyNames">属性名称数组</param>
        protected virtual void OnPropertiesChanged(params string[] propertyNames)
        {
            // Raises one event per name, in the order given. An empty call raises nothing.
            foreach (var propertyName in propertyNames)
            {
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// 检查是否有属性变化监听
        /// </summary>
        protected bool IsNotifying => PropertyChanged != null && PropertyChanged.GetInvocationList().Length > 0;
    }
}
