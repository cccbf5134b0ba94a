/*
 * Routes a WPF key event to the handlers that controls register through IHotKeyboardGlobal. For a
 * window, HotKeyManager first turns the pressed keys into at most one configured HotkeyEnum. Each
 * candidate control's dictionary is then asked for that hotkey's action, and afterwards for its
 * IsUserControlKey action, until a handler marks the event handled. The popup variant runs only
 * the IsUserControlKey actions and walks logical rather than visual ancestors.
 */
using Weldalio.UI.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Weldalio.Interface;

namespace Weldalio.Sdk
{
    public class HotKeyRegister
    {
        /// <summary>
        /// Static flag shared by every window. When it is true after an IsUserControlKey action
        /// returns, the second pass of WeldalioWindowKeyEvent clears it and stops visiting further
        /// candidates, so the next event starts with it false.
        /// </summary>
        public static bool ControlNeedReturm = false;

		/// <summary>
		/// 供Elearn的软件进行调用，解决快捷键无法生效的问题
		/// </summary>
        public static void WeldalioWindowKeyEvent(object sender, KeyEventArgs e)
        {
			//判断当前是绑定的自定义的全局快捷键，是那个Enum
			var result = HotKeyManager.GetGlobalHotkeyEnumByKeys(e);
			// The sender is assumed to sit in a WeldalioWindow; any other window gives null and the
			// next line throws.
			var win = Window.GetWindow(sender as DependencyObject) as WeldalioWindow;
			// Both focus flags are refreshed on every key event, before any handler runs.
			win.isHasFocusdRichTextBox = win.HasFocusedRichTextbox();
			win.isHasFocusdTextBox = win.HasFocusedTextbox();

			//此判断属于一锅端逻辑，拿到要判断的控件后，逻辑是拿到所有的父控件，
			//每一个控件都判断过一遍 当前执行的费时间的IsUserControlKey，然后执行快捷键防止快捷键失效
			if(e.OriginalSource is TextBox || e.OriginalSource is RichTextBox)
			{
				// Text boxes are never walked up. Only the box itself is consulted, and only if it
				// implements IHotKeyboardGlobal: its matched action runs first, then its
				// IsUserControlKey action if the event is still unhandled, and the method returns
				// either way.
				if(e.OriginalSource is IHotKeyboardGlobal)
				{
					if(result!=null)
					{
						Action<object, KeyEventArgs> action;
						(e.OriginalSource as IHotKeyboardGlobal).HotKeyGlobalHandleDic.TryGetValue((HotkeyEnum)result, out action);
						if(action!=null)
						{
							action(e.OriginalSource, e);
						}
					}
					if(e.Handled==false)
					{
						Action<object, KeyEventArgs> action1;
						(e.OriginalSource as IHotKeyboardGlobal).HotKeyGlobalHandleDic.TryGetValue(HotkeyEnum.IsUserControlKey, out action1);
						if (action1 != null)
						{
							action1(e.OriginalSource, e);
						}
					}
				}
				return;
			}

			var iem = (e.OriginalSource as DependencyObject).FindVisualParents<IHotKeyboardGlobal>().ToList();
			if (e.OriginalSource is IHotKeyboardGlobal && (e.OriginalSource as IHotKeyboardGlobal).HotKeyGlobalHandleDic.Count > 0)
			{
				iem.Insert(0, e.OriginalSource as IHotKeyboardGlobal);
			}
			// The source sits at index 0 when it implements the interface and has at least one
			// handler. This reverse makes it the last candidate for the matched action, and the
			// reverse below makes it the first candidate for IsUserControlKey.
			iem.Reverse();
			// With no single matching hotkey, meaning result is null, only the IsUserControlKey
			// pass runs.
			if (result != null && iem.Count > 0)
			{
				foreach (var item in iem)
				{
					//判断是否执行过快捷键
					if (e.Handled == true)
					{
						break;
					}
					Action<object, KeyEventArgs> action;
					item.HotKeyGlobalHandleDic.TryGetValue((HotkeyEnum)result, out action);

					if (action != null)
					{
						action(item, e);
					}
				}
				
			}

			iem.Reverse();
			if (iem.Count>0)
			{
				foreach (var item in iem)
				{
					if (e.Handled == true)
					{
						break;
					}
					Action<object, KeyEventArgs> action;
					item.HotKeyGlobalHandleDic.TryGetValue(HotkeyEnum.IsUserControlKey, out action);
					if (action != null)
					{
						action(item, e);
					}
					//有的用户自定义控件需要最终执行，最后才走下面的方法，插入父元素逐级返回直到返回需要Return的方法，终止执行 不信鼠标事件让其生效
					if (ControlNeedReturm)
					{
						ControlNeedReturm = false;
						return;
					}
				}
			}
		}

        public static void WeldalioPopUpKeyEvent(object sender, KeyEventArgs e)
        {
            //此判断属于一锅端逻辑，拿到要判断的控件后，逻辑是拿到所有的父控件，
            //每一个控件都判断过一遍 当前执行的费时间的IsUserControlKey，然后执行快捷键防止快捷键失效
            var iem = (e.OriginalSource as DependencyObject).FindLogivalParents<IHotKeyboardGlobal>().ToList();
            if (e.OriginalSource is IHotKeyboardGlobal && (e.OriginalSource as IHotKeyboardGlobal).HotKeyGlobalHandleDic.Count > 0)
            {
                iem.Insert(0, e.OriginalSource as IHotKeyboardGlobal);
            }
            iem.Reverse();
            if (iem.Count > 0)
            {
                foreach (var item in iem)
                {
                    if (e.Handled == false)
                    {
                        Action<object, KeyEventArgs> action;
                        item.HotKeyGlobalHandleDic.TryGetValue(HotkeyEnum.IsUserControlKey, out action);
                        if (action != null)
                        {
                            action(item, e);
                        }
                    }
                }
            }
        }
    }
}
