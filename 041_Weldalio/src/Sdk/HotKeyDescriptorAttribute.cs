using System;

namespace Weldalio.Sdk
{
    [AttributeUsage(AttributeTargets.Field)]
    public class HotKeyDescriptorAttribute : Attribute
    {
        /// <summary>
        /// A field with isGlobal false never gets an element in the file, so it cannot be loaded or
        /// matched.
        /// </summary>
        public HotKeyDescriptorAttribute(string defaultKey,KeyTypeEnum keyType,string description,
			bool isUserControlEnable = true,bool isGlobal = true,bool isTextBox = true, bool isSystemHotkey = false)
        {
            IsUserControlEnable = isUserControlEnable;
            Description = description;
            IsGlobal = isGlobal;
            DefaultKey = defaultKey;
            KeyType = keyType;
            IsTextBox = isTextBox;
            IsSystemHotkey = isSystemHotkey;
        }

        public bool IsUserControlEnable
        {
            get; private set;
        }

        public bool IsGlobal { get; private set; }

        public KeyTypeEnum KeyType { get; private set; }

        public string Description { get; private set; }

        public string DefaultKey { get; private set; }

        public bool IsTextBox { get; private set; }

		//是不是系统Hotkey 切换桌面 关闭窗体等这些都是不能更改并且直接注册到桌面的快捷键，归作一类
		public bool IsSystemHotkey { get; private set; }
    }
}
