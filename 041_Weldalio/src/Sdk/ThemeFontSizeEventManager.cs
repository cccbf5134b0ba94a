/*
 * Carries theme font size and language changes to weakly held listeners through two
 * WeakEventManager subclasses built on the same pattern as the theme color manager. Each keeps one
 * shared instance per type and hooks a static Theme event when listening starts. Each wraps the
 * raw value in an EventArgs subclass and delivers it with Theme.current as sender, so listeners
 * must be registered against Theme.current. A font size change reaches a listener's
 * ReceiveWeakEvent as ThemeFontSizeEventArgs, and a language change as ThemeLanguageEventArgs.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Weldalio.UI;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 类名称: ThemeFontSizeEventManager  
    /// 命名空间: Weldalio.Sdk
    /// 程序集：Weldalio.Sdk
    /// 描述：字体大小改变时管理通知控
    ///          1）Theme中的字体大小改变时通知时，相关的控件从管理器得到通知
    ///          2)此类专门处理此情况
    /// </summary>
    public class ThemeFontSizeEventMananger : WeakEventManager
    {

        /// <summary>
        /// 提前需要通知的方法 仿照 WeakEventManager.AddListener而来，如果他不是派生类，我们无法访问其protect method
        /// </summary>
        /// <param name="source">事件提交者</param>
        /// <param name="e">需要关心的实现了 IWeakEventListener 的类</param>
        public static void AddListener ( object source, IWeakEventListener e )
        {
            CurrentManager.ProtectedAddListener ( source, e );

        }
        public static void RemoveListener ( object source, IWeakEventListener e )
        {
            CurrentManager.ProtectedRemoveListener ( source, e );
        }

        public static ThemeFontSizeEventMananger CurrentManager
        {
            get
            {
                // Fetches the registered instance for this type, creating and registering it on
                // first use.
                ThemeFontSizeEventMananger manager = GetCurrentManager ( typeof ( ThemeFontSizeEventMananger ) ) as ThemeFontSizeEventMananger;
                if ( manager == null )
                {
                    manager = new ThemeFontSizeEventMananger ();
                    WeakEventManager.SetCurrentManager ( typeof ( ThemeFontSizeEventMananger ), manager );
                }
                return manager;
            }
        }
        /// <summary>
        /// 开始监听
        /// </summary>
        /// <param name="source"></param>
        protected override void StartListening ( object source )
        {
            // The source argument is not used; the subscription goes to the static Theme.Fonts
            // event, so one hook serves every source.
            Theme.Fonts.FontSizeChanged += theme_changed;
        }
        /// <summary>
        /// 停止监听
        /// </summary>
        /// <param name="source"></param>
        protected override void StopListening ( object source )
        {
            // Unsubscribing with the same method group removes the earlier handler, since
            // delegates to the same target and method compare equal.
            Theme.Fonts.FontSizeChanged -= theme_changed;
        }
        /// <summary>
        /// 收到字体改变消息
        /// </summary>
        /// <param name="o">字体大小</param>
        /// <param name="e"></param>
        public void theme_changed ( double o )
        {
            // Wraps the new size in ThemeFontSizeEventArgs, so a value of 12 reaches listeners as
            // FontSize 12.
            ThemeFontSizeEventArgs p = new ThemeFontSizeEventArgs () { FontSize = o };
            DeliverEvent ( Theme.current, p );
        }

    }
    /// <summary>
    /// 字体大小改变发送给接收者的数据类
    /// </summary>
    public class ThemeFontSizeEventArgs : EventArgs
    {
        /// <summary>
        /// 字体大小
        /// </summary>
        public double FontSize
        {
            get;
            set;
        }
    }
    /// <summary>
    /// 语言改变发送给 订阅者的数据
    /// </summary>
    public class ThemeLanguageEventArgs : EventArgs
    {
        /// <summary>
        /// 字符ID，含义 参考Theme
        /// </summary>
        public string Lang_Id
        {
            get;
            set;
        }
    }
    /// <summary>
    /// ThemeLanguageEventManager 是枚举系统消息，并通知给关心它的对象
    /// 普通订阅者
    /// </summary>
    public class ThemeLanguageEventManager : WeakEventManager
    {
        /// <summary>
        /// 提前需要通知的方法 仿照 WeakEventManager.AddListener而来，如果他不是派生类，我们无法访问其protect method
        /// 对应普通订阅者
        /// </summary>
        /// <param name="source">事件提交者</param>
        /// <param name="e">需要关心的实现了 IWeakEventListener 的类</param>
        public static void AddListener ( object source, IWeakEventListener e )
        {
            CurrentManager.ProtectedAddListener ( source, e );

        }
        public static void RemoveListener ( object source, IWeakEventListener e )
        {
            CurrentManager.ProtectedRemoveListener ( source, e );
        }

        public static ThemeLanguageEventManager CurrentManager
        {
            get
            {
                ThemeLanguageEventManager manager = GetCurrentManager ( typeof ( ThemeLanguageEventManager ) ) as ThemeLanguageEventManager;
                if ( manager == null )
                {
                    manager = new ThemeLanguageEventManager ();
                    WeakEventManager.SetCurrentManager ( typeof ( ThemeLanguageEventManager ), manager );
                }
                return manager;
            }
        }
        protected override void StartListening ( object source )
        {
            // Hooks the static language event regardless of source, just as the font size manager
            // hooks the font event.
            Theme.Languages.LanguageChanged += language_changed;
        }

        protected override void StopListening ( object source )
        {
            Theme.Languages.LanguageChanged -= language_changed;
        }
        /// <summary>
        /// Wraps the language id in ThemeLanguageEventArgs and delivers it with Theme.current as
        /// sender, so only listeners added for that source receive it.
        /// </summary>
        public void language_changed ( string lang_id )
        {
            ThemeLanguageEventArgs p = new ThemeLanguageEventArgs () { Lang_Id = lang_id };
            DeliverEvent ( Theme.current, p );
        }

    }
}
