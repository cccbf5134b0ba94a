using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using Weldalio.Context.Misc;
using Weldalio.Sdk.Config;
using Weldalio.UI.Theming;

namespace Weldalio.Sdk
{
    public class BossKeyComeArgs : EventArgs
    {
    }

    public class BossKeyLeaveArgs : EventArgs
    {
    }

    /// <summary>
    /// The quick-hide key (the "boss key"): once registered on a window, each press hides the
    /// program's visible windows (BossCome) or shows them again (BossLeave), so popups and
    /// setting windows can close or restore themselves along.
    /// </summary>
    public class BossKey : IBossKey
    {
        const int WM_HOTKEY = 0x0312;
        /// <summary>The system hotkey's id: the program registers no other.</summary>
        internal const int HotKeyId = 1;

        HwndSource source;
        readonly List<Window> hidden = new List<Window>();

        public static BossKey Current { get; } = new BossKey();

        public bool IsRegistered { get; private set; }

        public bool IsBossCome { get; private set; }

        public event EventHandler<BossKeyComeArgs> BossCome;

        public event EventHandler<BossKeyLeaveArgs> BossLeave;

        /// <summary>The same presses for the context's listeners (IBossKey), raised beside BossCome and BossLeave.</summary>
        Action contextBossCome, contextBossLeave;

        event Action IBossKey.BossCome { add => contextBossCome += value; remove => contextBossCome -= value; }

        event Action IBossKey.BossLeave { add => contextBossLeave += value; remove => contextBossLeave -= value; }

        internal bool Register(IntPtr hwnd, WinApi.KeyModifiers modifiers, uint key)
        {
            IsRegistered = WinApi.RegisterHotKey(hwnd, HotKeyId, modifiers, key);
            if (IsRegistered && source == null)
            {
                source = HwndSource.FromHwnd(hwnd);
                source?.AddHook(WndProc);
            }
            return IsRegistered;
        }

        public void UnregisterBossKey(IntPtr hwnd)
        {
            WinApi.UnregisterHotKey(hwnd, HotKeyId);
            source?.RemoveHook(WndProc);
            source = null;
            IsRegistered = false;
        }

        IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_HOTKEY && wParam.ToInt32() == HotKeyId)
            {
                Toggle();
                handled = true;
            }
            return IntPtr.Zero;
        }

        /// <summary>Hides the visible windows, or shows the hidden ones again.</summary>
        public void Toggle()
        {
            if (!IsBossCome)
            {
                IsBossCome = true;
                BossCome?.Invoke(this, new BossKeyComeArgs());
                contextBossCome?.Invoke();
                hidden.AddRange(Application.Current.Windows.Cast<Window>().Where(w => w.IsVisible));
                hidden.ForEach(w => w.Hide());
            }
            else
            {
                IsBossCome = false;
                hidden.ForEach(w => w.Show());
                hidden.Clear();
                BossLeave?.Invoke(this, new BossKeyLeaveArgs());
                contextBossLeave?.Invoke();
            }
        }
    }

    /// <summary>
    /// The boss key as the settings keep it: text such as "ALT + Z" or "CTRL + SHIFT + 9", the
    /// modifiers held, each followed by " + ", then one letter or digit.
    /// </summary>
    public class RegisterHotKey : IRegisterHotKey
    {
        static readonly Dictionary<string, WinApi.KeyModifiers> Modifiers = new Dictionary<string, WinApi.KeyModifiers>
        {
            { "ALT", WinApi.KeyModifiers.Alt }, { "CTRL", WinApi.KeyModifiers.Control }, { "SHIFT", WinApi.KeyModifiers.Shift }
        };

        public static RegisterHotKey Current { get; } = new RegisterHotKey();

        /// <summary>The text of the held modifiers, in the order given: {SHIFT: false, CTRL: true, ALT: true} gives "CTRL + ALT + ".</summary>
        public string SetHotKey(Dictionary<string, bool> hotKeys)
        {
            return string.Concat(hotKeys.Where(k => k.Value).Select(k => k.Key + " + "));
        }

        /// <summary>At least one modifier, each once, and one letter or digit last.</summary>
        public bool BossKeyValid(string BossKey)
        {
            return TryParse(BossKey, out _, out _);
        }

        /// <summary>Registers the saved boss key on the window, when it is on and valid.</summary>
        public void RegisterBossKey(IntPtr hwnd)
        {
            var config = Weldalio.Sdk.Config.SystemConfig.Instance.BaseSet.BossKeyConfig;
            if (config.BossKeyEnable && TryParse(config.BossKeyValue, out var modifiers, out var key))
            {
                BossKey.Current.Register(hwnd, modifiers, key);
            }
        }

        internal static bool TryParse(string text, out WinApi.KeyModifiers modifiers, out uint key)
        {
            modifiers = 0;
            key = 0;
            var parts = (text ?? string.Empty).ToUpperInvariant().Split('+').Select(p => p.Trim()).ToList();
            if (parts.Count < 2)
                return false;
            var last = parts[parts.Count - 1];
            if (last.Length != 1 || !(last[0] >= 'A' && last[0] <= 'Z' || last[0] >= '0' && last[0] <= '9'))
                return false;
            foreach (var name in parts.Take(parts.Count - 1))
            {
                if (!Modifiers.TryGetValue(name, out var modifier) || (modifiers & modifier) != 0)
                    return false;
                modifiers |= modifier;
            }
            key = last[0];
            return true;
        }
    }
}
