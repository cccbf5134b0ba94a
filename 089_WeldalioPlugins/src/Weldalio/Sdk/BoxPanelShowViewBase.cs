/*
 * Base class for a box-layout page control whose Security and Fields setters store the value and
 * pass it on to the GridView supplied by a subclass. Subclasses provide GridView and HeaderLayout.
 * GridView is read on every set, so it must already be available when either property is assigned.
 * It must also implement ISecuritySettable and IFieldsSettable, because otherwise the as-cast
 * yields null and the assignment throws.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Context;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    /// <summary>
    ///     盒子布局2.0页面的实现，其中包含页面布局和明细的实现
    /// </summary>
    public abstract class BoxPanelShowViewBase : UserControl, IFieldsSettable, ISecuritySettable
    {
        #region Security属性

        /// <summary>
        ///     调用盒子2.0页面和盒子2.0明细页面时动态设置左右侧组件的数据，及动态级联左右侧组件
        ///     <para>使用方注意:在UI线程设置，否则存在线程安全问题</para>
        /// </summary>
        private Security _security;

        /// <summary>
        ///     获取或设置盒子主组件的数据，使用方注意:在UI线程操作，否则存在线程安全问题
        /// </summary>
        public Security Security
        {
            get { return _security; }
            set
            {
                // Assigning the value already held does nothing, so GridView is not notified
                // again.
                if (value == _security) return;
                _security = value;
                (GridView as ISecuritySettable).Security = _security;
            }
        }

        #endregion

        #region Fields属性

        /// <summary>
        ///     动态设置盒子指标的信息
        /// </summary>
        private ICollection<Field> _fields;

        /// <summary>
        ///     获取或设置盒子指标的信息，使用方注意:在UI线程操作，否则存在线程安全问题
        /// </summary>
        public ICollection<Field> Fields
        {
            get { return _fields; }
            set
            {
                // Fields has no equality check, so every assignment, including a repeated one, is
                // forwarded to GridView.
                _fields = value;
                (GridView as IFieldsSettable).Fields = value;
            }
        }

        #endregion

        #region Abstract  Properties

        public abstract UIElement GridView { get; }

        public abstract UIElement HeaderLayout { get; }

        #endregion
    }
}
