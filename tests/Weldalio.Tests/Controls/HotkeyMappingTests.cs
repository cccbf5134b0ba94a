using System;
using System.Linq;
using System.Windows.Input;
using Weldalio.Interface;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Controls
{
    public class HotkeyMappingTests
    {
        private static HotKeyDescriptorAttribute[] Descriptors(HotkeyEnum hotkey) =>
            (HotKeyDescriptorAttribute[])typeof(HotkeyEnum).GetField(hotkey.ToString())
                .GetCustomAttributes(typeof(HotKeyDescriptorAttribute), true);

        [Fact]
        public void EveryCommandHasADescriptorAndTheGlobalOnesAUniqueDefaultKey()
        {
            // The hotkey file and the settings screen read the first descriptor of every member.
            var hotkeys = Enum.GetValues(typeof(HotkeyEnum)).Cast<HotkeyEnum>().ToList();
            Assert.All(hotkeys, hotkey => Assert.NotEmpty(Descriptors(hotkey)));

            // A key pressed is matched against every enabled command; two with one key match none
            // ("无", no key, matches no press).
            var globals = hotkeys.Select(h => (Hotkey: h, Descriptor: Descriptors(h)[0])).Where(d => d.Descriptor.IsGlobal).ToList();
            Assert.All(globals, g => Assert.False(string.IsNullOrEmpty(g.Descriptor.DefaultKey), g.Hotkey.ToString()));
            var shared = globals.GroupBy(g => g.Descriptor.DefaultKey).Where(g => g.Count() > 1 && g.Key != "无").Select(g => g.Key).ToList();
            Assert.Empty(shared);

            Assert.False(Descriptors(HotkeyEnum.IsUserControlKey)[0].IsGlobal);
            Assert.True(Descriptors(HotkeyEnum.Boss)[0].IsSystemHotkey);
        }

        [Fact]
        public void KeysAreRecordedUnderTheNamesTheyAreMatchedBy()
        {
            // The settings screen merges its two tables; a key in both would break the merge.
            Assert.Empty(HotKeyDictionaries.CanOwnInputKeysDic.Keys.Intersect(HotKeyDictionaries.CanNotOwnInputKeysDic.Keys));

            var recorded = HotKeyDictionaries.CanOwnInputKeysDic.Concat(HotKeyDictionaries.CanNotOwnInputKeysDic).ToList();
            Assert.Equal(recorded.Count, HotKeyDictionaries.KeyAndStringConvertDic.Count);
            Assert.All(recorded, kv => Assert.Equal(kv.Value, HotKeyDictionaries.KeyAndStringConvertDic[kv.Key]));

            Assert.Equal("Esc", HotKeyDictionaries.KeyAndStringConvertDic[Key.Escape]);
            Assert.Equal("PageDown", HotKeyDictionaries.KeyAndStringConvertDic[Key.Next]);
            Assert.True(HotKeyDictionaries.CanOwnInputKeysDic.ContainsKey(Key.Delete));
            Assert.False(HotKeyDictionaries.CanOwnInputKeysDic.ContainsKey(Key.OemComma));
        }

        [Fact]
        public void EveryNamedKeyIsCheckedForConflictsUnderItsOwnVirtualKey()
        {
            // The conflict check registers a named key by its virtual key; a name missing here
            // would be registered as the code of its first letter ("Esc" as E).
            var names = HotKeyDictionaries.KeyAndStringConvertDic.Values.Distinct().ToList();
            Assert.All(names, name => Assert.Contains(name, HotKeyDictionaries.InpuKeyForRegisterDic.Values));

            Assert.Equal("Esc", HotKeyDictionaries.InpuKeyForRegisterDic[0x1B]);
            Assert.Equal("F5", HotKeyDictionaries.InpuKeyForRegisterDic[0x74]);
            // the digit row and the number pad both stand for "1"
            Assert.Equal(new[] { 0x31, 0x61 }, HotKeyDictionaries.InpuKeyForRegisterDic.Where(kv => kv.Value == "1").Select(kv => kv.Key).OrderBy(k => k));
        }
    }
}
