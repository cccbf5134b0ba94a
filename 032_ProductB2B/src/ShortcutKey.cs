/*
 * Turns shortcut texts stored in personal_center settings, such as "CTRL+SHIFT+A", into WPF
 * modifier sets and keys, and runs the matching handler when a key is pressed. A ShortcutKey is
 * added to the singleton ShortcutKeyManager, which reads and parses its setting and stores the
 * result on the ShortcutKey. RaiseBossKeyEvent then collects the held modifiers and invokes the
 * first registered shortcut that matches exactly. The manager also records the raw setting texts
 * so callers can detect two settings that hold the same text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Weldalio.Core.Protocols;
using System.Windows.Input;
using Weldalio.Sdk;
using System.Linq;

namespace Product.B2B
{

    public class ShortcutArgs  
    {
        public ShortcutArgs()
        {
        }        
    }

    public class ShortcutKey
    {
        public string PersonalEnableKey { get; }
        public string PersonalKey { get; }

        public Key InputKey { get; set; }


        public List<ModifierKeys> ModifierKeys { get; set; }


        public event ShortcutHandler ShortcutHandler;

        /// <summary>
        /// PersonalKey is required because it is the dictionary key. An empty enable_key means the
        /// shortcut is always enabled.
        /// </summary>
        public ShortcutKey(string personal_key, string enable_key)
        {
            if (string.IsNullOrEmpty(personal_key))
            {
                throw new Exception("注册快捷键失败");
            }
            this.PersonalKey = personal_key;
            this.PersonalEnableKey = enable_key;

        }

        /// <summary>
        /// Stays false until RegisterShortcutKey has assigned ModifierKeys. The modifiers must
        /// match as sets in both directions, so registered {Control} fails against pressed
        /// {Control, Shift}, while order and duplicates don't matter.
        /// </summary>
        internal bool IsKeyMatch(List<ModifierKeys> modifier_keys, Key key)
        {
            if (ModifierKeys == null)
            {
                return false;
            }

            if (ModifierKeys.Any(it => !modifier_keys.Contains(it))
                || modifier_keys.Any(it => !ModifierKeys.Contains(it)))
            {
                return false;
            }

            if (InputKey != key)
            {
                return false;
            }

            // When an enable setting is named, its value must be exactly "true".
            if (!string.IsNullOrEmpty(this.PersonalEnableKey) && personal_center.instance.GetValue(PersonalEnableKey) != "true")
            {
                return false;
            }

            return true;
        }

        internal void HandlerInvoke()
        {
            if (!string.IsNullOrEmpty(this.PersonalEnableKey) && personal_center.instance.GetValue(PersonalEnableKey) != "true")
            {
                return;
            }

            // Subscribers receive null for both sender and arguments.
            ShortcutHandler?.Invoke(null, null);
        }
    }

    class ShortcutKeyManager
    {
        static object _sync = new object();
        /// <summary>
        /// Double-checked locking with volatile lets only one instance be created when threads race
        /// on first access.
        /// </summary>
        private static volatile ShortcutKeyManager current = null;

        public static ShortcutKeyManager Current
        {
            get
            {
                if (current == null)
                {
                    lock (_sync)
                    {
                        if (current == null)
                        {
                            current = new ShortcutKeyManager();
                        }
                    }
                }
                return current;
            }
        }

        /// <summary>
        /// Keyed by PersonalKey, so adding another shortcut with the same key replaces the earlier
        /// one.
        /// </summary>
        Dictionary<String, ShortcutKey> keyValues = new Dictionary<String, ShortcutKey>();

        /// <summary>
        /// Maps a setting key to its current raw text; the constructor seeds it with the boss-key
        /// setting.
        /// </summary>
        Dictionary<String, string> inputValues = new Dictionary<string, string>();

        Dictionary<String, ModifierKeys> ControlKeys { get; } = new Dictionary<string, ModifierKeys>()
        {
            { "SHIFT", System.Windows.Input.ModifierKeys.Shift},
            { "ALT", System.Windows.Input.ModifierKeys.Alt},
            { "CTRL", System.Windows.Input.ModifierKeys.Control},
        };

        public ShortcutKeyManager()
        {
            AddShortcutKeyInputRecord("basic_set/boss/boss_key_value");
        }


        private void AddShortcutKeyInputRecord(string key)
        {
            string value = personal_center.instance.GetValue(key);
            this.inputValues[key] = value;
        }

        /// <summary>
        /// Keys that were never recorded are ignored.
        /// </summary>
        public void ChangeShortcutKeyInputRecord(string key, string text)
        {
            if (this.inputValues.ContainsKey(key))
            {
                this.inputValues[key] = text;
            }
        }

        /// <summary>
        /// For example, two settings both holding "CTRL+B" collide, but a key never collides with
        /// itself.
        /// </summary>
        public bool IsInputRecordCollision(string key, string value)
        {
            return inputValues.Any(kv => kv.Value == value && kv.Key != key);
        }



        public void AddShortcutKeyEvent(ShortcutKey shut_key)
        {
            string keyName = shut_key.PersonalKey;
            keyValues[keyName] = shut_key;
            RegisterShortcutKey(keyName);
        }


        public void RegisterShortcutKey(string key)
        {
            // The text is recorded even for keys with no registered ShortcutKey, which return
            // here.
            AddShortcutKeyInputRecord(key);
            if (!this.keyValues.ContainsKey(key)) return;
            try
            {
                // "CTRL+SHIFT+A" splits into ["CTRL","SHIFT","A"]. Modifiers are taken from every
                // part, and the key from the last part.
                string[] control = personal_center.instance.GetValue(key).Trim().Split(new char[] { '+' });


                List<ModifierKeys> modifierKeys = SplitControlKey(control);
                string keyvalue = control[control.Length - 1].Trim();

                // Only the first ASCII byte becomes a virtual-key code; for "A" that is 65, which
                // maps to Key.A. Empty text makes bytestr[0] throw, and the exception is logged
                // with the old values kept.
                byte[] bytestr = System.Text.Encoding.ASCII.GetBytes(keyvalue);


                this.keyValues[key].ModifierKeys = modifierKeys;
                this.keyValues[key].InputKey = GetInputKey(bytestr[0]);



            }
            catch (Exception e)
            {
                Logger.Error("RegisterShortcutKey ERROR : " + e.ToString(), true);
                return;
            }
        }

        public void RaiseBossKeyEvent(KeyEventArgs e)
        {

            List<ModifierKeys> keys = new List<ModifierKeys>();
            foreach (var control in this.ControlKeys.Values)
            {
                if ((System.Windows.Input.Keyboard.Modifiers & control) != ModifierKeys.None)
                {
                    keys.Add(control);
                }
            }

            // While Alt is held, WPF reports Key.System and puts the real key in SystemKey.
            Key evkey = e.Key == Key.System ? e.SystemKey : e.Key;
            // If several shortcuts match, only the first in dictionary order runs.
            var invoke_key = this.keyValues.Values.FirstOrDefault(it => it.IsKeyMatch(keys, evkey));

            if (invoke_key == null) return;

            invoke_key.HandlerInvoke();
        }




        private List<ModifierKeys> SplitControlKey(string[] stringlength)
        {
            List<ModifierKeys> keys = new List<ModifierKeys>();


            for (int i = 0; i < stringlength.Length; i++)
            {
                // Matching is case-sensitive on trimmed text. Unknown names, including the final
                // key part, are skipped.
                var item = this.ControlKeys.FirstOrDefault(it => it.Key == stringlength[i].Trim());

                // Every entry has a non-null name, so a result unequal to the default pair means a
                // match was found.
                if (!item.Equals(default(KeyValuePair<string, ModifierKeys>)))
                {
                    keys.Add(item.Value);
                }
            }
            return keys;
        }

        /// <summary>
        /// Any conversion failure yields Key.None.
        /// </summary>
        private Key GetInputKey(int form_key)
        {
            try
            {
                return KeyInterop.KeyFromVirtualKey(form_key);

            }catch
            {
            }
            return Key.None;
        }

    }
}
