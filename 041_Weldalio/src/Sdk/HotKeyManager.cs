/*
 * Keeps each account's hot key settings in an XML file under the application folder and mirrors
 * them in memory. LoadHotKeyXml drops the cached document and reads it back through
 * GetUserHotKeyConfig, which creates a default file or backfills an existing one, then rebuilds
 * HotKeyGlobalValueList and EnableKeyType from it. GetGlobalHotkeyEnumByKeys turns the pressed
 * keys into text such as "Ctrl+Shift+F5" and looks that text up among the enabled entries. The
 * remaining methods change one attribute of the cached document and save the whole file at once.
 */
using Weldalio.UI.Controls;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Xml;
using Weldalio.Interface;
using Jalsavan.Sdk;

namespace Weldalio.Sdk
{
	public static class HotKeyManager
	{
        /// <summary>
        /// Locked by LoadHotKeyXml, GetUserHotKeyConfig, CreatHotKeyConfig, SaveHotKeyConfig and
        /// ResetMyHotKeyConfigXml. These calls nest (load calls get, which may call create), which
        /// works because a C# lock can be re-entered by the thread holding it.
        /// </summary>
        public static object obj = new object();
		/// <summary>
		/// Holds one entry per recognised element under HotKeyConfig and is rebuilt only by
		/// LoadHotKeyXml. GlobalEnable is fixed at load time, and only enabled entries take part in
		/// key matching.
		/// </summary>
		public static List<GlobalHotKeyModel> HotKeyGlobalValueList = new List<GlobalHotKeyModel>();

		public static string WeldalioHotKeyConfigDirectory
		{
			get
			{
				var account = NewProtocol.CurrentToken.Info.Account;
				return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users\\" + account + "\\WeldalioHotKeyConfig");
			}
		}
		public static string WeldalioHotKeyConfigfilePath
		{
			get
			{
                var account = NewProtocol.CurrentToken.Info.Account;
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users\\" + account + "\\WeldalioHotKeyConfig\\MyHotKey.xml");
            }
		}
		/// <summary>
		/// Set from the ischecked attribute, and only in LoadHotKeyXml.
		/// </summary>
		public static bool ConfilictChecked = false;

		/// <summary>
		/// Cached document for the current account. Null means the next GetUserHotKeyConfig reads
		/// or creates the file again.
		/// </summary>
		private static XmlDocument _xmlHotKeyConfigDocument;
        /// <summary>
        /// Enabled key types, kept free of duplicates by UpdateEnableKeyTypeList. The list is not
        /// cleared on reload; instead LoadHotKeyXml explicitly adds or removes each of Common,
        /// Quote and Trade.
        /// </summary>
        public static List<KeyTypeEnum> EnableKeyType = new List<KeyTypeEnum> { };

        /// <summary>
        /// 用户切换登录时 加载快捷键xml文件
        /// </summary>
        public static void LoadHotKeyXml()
        {
            lock (obj)
            {
                HotKeyGlobalValueList.Clear();
                // Clearing the cache makes the next read load the file of the account now logged
                // in, not the previous user's document.
                _xmlHotKeyConfigDocument = null;
                var document = GetUserHotKeyConfig();
                if (document != null)
                {
                    // These nodes must exist, or the chained Attributes access throws. bool.Parse
                    // ignores case, so the "true" written on creation and the "True" written by
                    // status.ToString() both parse.
                    ConfilictChecked = bool.Parse(document.SelectSingleNode("/MyHotKey/ConfilictChecked").Attributes["ischecked"].Value);
                    var commonEnable = bool.Parse(document.SelectSingleNode("/MyHotKey/KeyTypeEnableConfig/Common").Attributes["enable"].Value);
                    var quoteEnable = bool.Parse(document.SelectSingleNode("/MyHotKey/KeyTypeEnableConfig/Quote").Attributes["enable"].Value);
                    var tradeEnable = bool.Parse(document.SelectSingleNode("/MyHotKey/KeyTypeEnableConfig/Trade").Attributes["enable"].Value);

                    UpdateEnableKeyTypeList(KeyTypeEnum.Common, commonEnable);
                    UpdateEnableKeyTypeList(KeyTypeEnum.Quote, quoteEnable);
                    UpdateEnableKeyTypeList(KeyTypeEnum.Trade, tradeEnable);

                    var hotkeyConfigNode = document.SelectSingleNode("/MyHotKey/HotKeyConfig");
                    if (hotkeyConfigNode != null)
                    {
                        //读xml文件，使快捷键和自定义key产生对应关系
                        foreach (XmlNode node in hotkeyConfigNode.ChildNodes)
                        {
                            HotkeyEnum keyTypeEnum;
                            // Elements whose name is not a HotkeyEnum member are skipped. The code
                            // uses the first HotKeyDescriptorAttribute on the member, so each
                            // member must carry one.
                            if (Enum.TryParse(node.Name, out keyTypeEnum))
                            {
								var hotKeyDescriptors = (typeof(HotkeyEnum).GetField(keyTypeEnum.ToString()).GetCustomAttributes(typeof(HotKeyDescriptorAttribute), true)) as HotKeyDescriptorAttribute[];
								// An entry is enabled when its key type is enabled or it is a
								// system hotkey. For example, with Trade disabled, a Trade hotkey
								// is listed with GlobalEnable false and GetGlobalHotkeyEnumByKeys
								// ignores it.
								if (EnableKeyType.Contains(hotKeyDescriptors[0].KeyType) || hotKeyDescriptors[0].IsSystemHotkey)
								{
									HotKeyGlobalValueList.Add(new GlobalHotKeyModel { GlobalHotkeyEnum = keyTypeEnum, GlobalHotKeyValue = node.Attributes["value"].Value, GlobalEnable = true });
								}
								else
								{
									HotKeyGlobalValueList.Add(new GlobalHotKeyModel { GlobalHotkeyEnum = keyTypeEnum, GlobalHotKeyValue = node.Attributes["value"].Value, GlobalEnable = false });
								}

								// Raised once per loaded entry, after the entry is added to the
								// list.
								ConsoleEvents.InvokeChangeHotKeyExplain(keyTypeEnum);
                            }
                        }
                        return;
                    }
                }
            }
        }
        //更新类型记录字段
        private static void UpdateEnableKeyTypeList(KeyTypeEnum keyTypeEnum,bool status)
        {
            // Adding only when absent and removing only when present means repeating a call with
            // the same status changes nothing.
            if(status && !EnableKeyType.Contains(keyTypeEnum))
            {
                EnableKeyType.Add(keyTypeEnum);
            }
            if(!status && EnableKeyType.Contains(keyTypeEnum))
            {
                EnableKeyType.Remove(keyTypeEnum);
            }
        }

		/// <summary>
		/// 通过程序按键组合，与xml文件对应, 确见哪个功能
		/// </summary>
		/// <param name="e"></param>
		/// <returns></returns>
		public static HotkeyEnum? GetGlobalHotkeyEnumByKeys(KeyEventArgs e)
		{
			var keyConverter = new KeyConverter();
			// Modifiers come from the keyboard state at the time of the call, not from the event
			// arguments.
			bool isShift = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
			bool isCtrl = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
			bool isAlt = (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt;

			// With Alt held, WPF reports Key.System and carries the real key in SystemKey.
			var key = e.Key == Key.System ? e.SystemKey : e.Key;

            // Keys found in KeyAndStringConvertDic take its spelling. Any other key takes
            // KeyConverter's name, e.g. "F5".
            var finishInput = HotKeyDictionaries.KeyAndStringConvertDic.ContainsKey(key) ? HotKeyDictionaries.KeyAndStringConvertDic[key]
                : keyConverter.ConvertToString(key);

			var hotKeydic = new Dictionary<string, bool>
			{ { "Ctrl", isCtrl }, { "Alt", isAlt }, { "Shift", isShift }, };

			// Modifier names come first, in the order hotKeydic lists them. For example, Ctrl and
			// Shift held with F5 gives "Ctrl+Shift+F5".
			var finishKeyStr = SetHotKey(hotKeydic) + finishInput;

			//把匹配正确的KeyType枚举拿出来，之前是用KeyValuePair<HotkeyEnum, string>的IEnumerable   过滤后固定死拿第一个.
			//改为用List<HotkeyEnum>，匹配多个问题，自己ELearn彻底改定制，此方法不作废，以免其他问题
			var result = HotKeyGlobalValueList.Where(a => a.GlobalEnable).Where(a => CheckContainKey(a.GlobalHotKeyValue, finishKeyStr)).Select(a => a.GlobalHotkeyEnum).ToList();
            // Exactly one match is needed. No match, or two enabled entries bound to the same
            // keys, both give null, so no hotkey action runs for an ambiguous combination.
            if (result.Count == 1)
            {
                return result[0];
            }
            else
            {
                return null;
            }
		}

        //ELearn中存在一个hotkey  有三个字替换 想要触发的  情况
        private static bool CheckContainKey(string keyValue, string keyResult)
        {
            // A plain value must equal the pressed combination exactly. A bracketed value lists
            // alternatives: "Ctrl+F1(Ctrl+F2)" becomes "Ctrl+F1@Ctrl+F2", splits into two texts,
            // and matches either one.
            if (!keyValue.Contains("("))
            {
                return keyValue == keyResult;
            }
            else
            {
                keyValue = keyValue.Replace("(", "@").Replace(")", "");
                var keySplited = keyValue.Split('@');
                return keySplited.Any(a => a == keyResult);
            }
        }

		private static string SetHotKey(Dictionary<string, bool> hotKeys)
		{
			string str = string.Empty;
			// Each held modifier adds its name and a plus sign. With none held the result is empty
			// and the key name stands alone.
			var checkedKeys = hotKeys.Where(q => q.Value == true);
			foreach (var item in checkedKeys)
			{
				str += item.Key.ToString() + "+";
			}
			return str;
		}

		/// <summary>
		/// 获取快捷键设置XML
		/// </summary>
		/// <returns></returns>
		private static XmlDocument GetUserHotKeyConfig()
		{
			lock (obj)
			{
				// The disk is read only while nothing is cached. Later calls return the cached
				// document, including any edits made to it in memory.
				if (_xmlHotKeyConfigDocument == null)
				{
					//如果文件存在
					if (File.Exists(WeldalioHotKeyConfigfilePath))
					{
						_xmlHotKeyConfigDocument = new XmlDocument();
						_xmlHotKeyConfigDocument.Load(WeldalioHotKeyConfigfilePath);
						//20201012添加新添加的快捷键，还没有自定义值会恢复默认值，但很多人的配置文件 有保存过就算没有这些全局key也不会恢复默认值
						//现在加的目的是 只要匹配不到就强制创建默认值
						XmlNode node = _xmlHotKeyConfigDocument.SelectSingleNode("/MyHotKey/HotKeyConfig");
						// Every global HotkeyEnum member without an element gets one holding its
						// DefaultKey, so members added to the enum reach files saved earlier.
						// Non-global members are not added. This step requires the HotKeyConfig
						// node to exist.
						foreach (HotkeyEnum hotkeyEnum in Enum.GetValues(typeof(HotkeyEnum)))
						{
							var keyElement = (XmlElement)_xmlHotKeyConfigDocument.SelectSingleNode(
									"/MyHotKey/HotKeyConfig/" + hotkeyEnum.ToString());
							var hotKeyDescriptors = (typeof(HotkeyEnum).GetField(hotkeyEnum.ToString()).GetCustomAttributes(typeof(HotKeyDescriptorAttribute), true)) as HotKeyDescriptorAttribute[];
							if (hotKeyDescriptors[0].IsGlobal && keyElement == null)
							{
								XmlElement element1 = _xmlHotKeyConfigDocument.CreateElement(hotkeyEnum.ToString());
								element1.SetAttribute("value", hotKeyDescriptors[0].DefaultKey);
								node.AppendChild(element1);
							}
						}

						//9.0.370 新增 优化快捷键引导
						if (_xmlHotKeyConfigDocument.SelectSingleNode("/MyHotKey/Guidance") == null)
						{
							var Hotkeynode = _xmlHotKeyConfigDocument.SelectSingleNode("/MyHotKey");
							var guidelement = _xmlHotKeyConfigDocument.CreateElement("Guidance");
							Hotkeynode.AppendChild(guidelement);

							var iconelement = _xmlHotKeyConfigDocument.CreateElement("icon");
							iconelement.SetAttribute("value", "true");
							var menuitemelement = _xmlHotKeyConfigDocument.CreateElement("menuitem");
							menuitemelement.SetAttribute("value", "true");
							var hotkeyitemelement = _xmlHotKeyConfigDocument.CreateElement("hotkeyitem");
							hotkeyitemelement.SetAttribute("value", "true");

							guidelement.AppendChild(iconelement);
							guidelement.AppendChild(menuitemelement);
							guidelement.AppendChild(hotkeyitemelement);
						}

						//强制快捷键排查结束，文档更新
						_xmlHotKeyConfigDocument.Save(WeldalioHotKeyConfigfilePath);
					}
					//如果不存在快捷键配置，创建快捷键并填入默认值
					else
					{
						// When there is no file yet, CreatHotKeyConfig builds, caches and saves
						// the defaults.
						return CreatHotKeyConfig();
					}
				}
				//返回自定义快捷键
				return _xmlHotKeyConfigDocument;
			}
		}
		private static XmlDocument CreatHotKeyConfig()
		{
			lock (obj)
			{
				// Builds only when nothing is cached; otherwise the cached document is returned
				// unchanged.
				if (_xmlHotKeyConfigDocument == null)
				{
					_xmlHotKeyConfigDocument = new XmlDocument();
					XmlElement root = _xmlHotKeyConfigDocument.CreateElement("MyHotKey");
					XmlElement node = _xmlHotKeyConfigDocument.CreateElement("HotKeyConfig");
					XmlElement typenode = _xmlHotKeyConfigDocument.CreateElement("KeyTypeEnableConfig");
					//冲突警告状态配置
					XmlElement confilictChecked = _xmlHotKeyConfigDocument.CreateElement("ConfilictChecked");
					//引导状态配置
					XmlElement guidenode = _xmlHotKeyConfigDocument.CreateElement("Guidance");


					_xmlHotKeyConfigDocument.AppendChild(root);
					//创建热键设置文件
					root.AppendChild(node);
					// Only global members get an element, each holding its DefaultKey.
					foreach (HotkeyEnum hotkeyEnum in Enum.GetValues(typeof(HotkeyEnum)))
					{
						var element1 = _xmlHotKeyConfigDocument.CreateElement(hotkeyEnum.ToString());
						var hotKeyDescriptors = (typeof(HotkeyEnum).GetField(hotkeyEnum.ToString()).GetCustomAttributes(typeof(HotKeyDescriptorAttribute), true)) as HotKeyDescriptorAttribute[];
						if (hotKeyDescriptors[0].IsGlobal)
						{
							element1.SetAttribute("value", hotKeyDescriptors[0].DefaultKey);
							node.AppendChild(element1);
						}
					}

					//冲突警告保存
					root.AppendChild(confilictChecked);
					confilictChecked.SetAttribute("ischecked", "true");

					//状态保存
					root.AppendChild(typenode);
					// Writes one element per KeyTypeEnum member, all enabled. LoadHotKeyXml later
					// reads the Common, Quote and Trade elements by name.
					foreach (KeyTypeEnum keyTypeEnum in Enum.GetValues(typeof(KeyTypeEnum)))
					{
						var element1 = _xmlHotKeyConfigDocument.CreateElement(keyTypeEnum.ToString());
						element1.SetAttribute("enable", "true");
						typenode.AppendChild(element1);
					}

					//引导保存
					root.AppendChild(guidenode);
					var iconelement = _xmlHotKeyConfigDocument.CreateElement("icon");
					iconelement.SetAttribute("value", "true");
					var menuitemelement = _xmlHotKeyConfigDocument.CreateElement("menuitem");
					menuitemelement.SetAttribute("value", "true");
					var hotkeyitemelement = _xmlHotKeyConfigDocument.CreateElement("hotkeyitem");
					hotkeyitemelement.SetAttribute("value", "true");

					guidenode.AppendChild(iconelement);
					guidenode.AppendChild(menuitemelement);
					guidenode.AppendChild(hotkeyitemelement);

					//如果没有创建文件夹则会创建文件夹
					Directory.CreateDirectory(WeldalioHotKeyConfigDirectory);
					// CreateDirectory does nothing if the folder already exists. The empty file's
					// handle is closed before Save writes to it.
					File.Create(WeldalioHotKeyConfigfilePath).Close();

					//扔新创建的文件保存进xml文件
					_xmlHotKeyConfigDocument.Save(WeldalioHotKeyConfigfilePath);
				}
			}
			return _xmlHotKeyConfigDocument;
		}
		//修改，保存自定义快捷键
		public static void SaveHotKeyConfig(HotkeyEnum hotkeyEnum, string keyValue)
		{
			lock (obj)
			{
				var myDocument = GetUserHotKeyConfig();
				var keyElement = (XmlElement)myDocument.SelectSingleNode(
						"/MyHotKey/HotKeyConfig/" + hotkeyEnum.ToString());
				if (keyElement != null)
				{
					keyElement.SetAttribute("value", keyValue);
				}
				myDocument.Save(WeldalioHotKeyConfigfilePath);
				// LoadHotKeyXml must already have listed this hotkey, because Single throws when
				// the list holds it zero times or more than once.
				HotKeyGlobalValueList.Single(a => a.GlobalHotkeyEnum == hotkeyEnum).GlobalHotKeyValue = keyValue;

				ConsoleEvents.InvokeChangeHotKeyExplain(hotkeyEnum);
			}
		}

		public static void ResetMyHotKeyConfigXml()
		{
			lock (obj)
			{
				var myDocument = GetUserHotKeyConfig();
				if (myDocument != null)
				{
					// Every recognised hotkey element goes back to its DefaultKey and every key
					// type is set to "True". HotKeyGlobalValueList and EnableKeyType are left as
					// they are until the next LoadHotKeyXml.
					var node = myDocument.SelectSingleNode("/MyHotKey/HotKeyConfig");
					if (node != null)
					{
						foreach (XmlNode node1 in node.ChildNodes)
						{
							HotkeyEnum keyTypeEnum;
							if (Enum.TryParse(node1.Name, out keyTypeEnum))
							{
								var hotKeyDescriptors = (typeof(HotkeyEnum).GetField(keyTypeEnum.ToString()).GetCustomAttributes(typeof(HotKeyDescriptorAttribute), true)) as HotKeyDescriptorAttribute[];
								(node1 as XmlElement).SetAttribute("value", hotKeyDescriptors[0].DefaultKey);
							}
						}
					}
					//类型配置
					var typenode = myDocument.SelectSingleNode("/MyHotKey/KeyTypeEnableConfig");
					if (typenode != null)
					{
						foreach (XmlNode enthotnode in typenode.ChildNodes)
						{
							KeyTypeEnum keyTypeEnum;
							Enum.TryParse(enthotnode.Name, out keyTypeEnum);
							(enthotnode as XmlElement).SetAttribute("enable", "True");
						}
					}
				}
				myDocument.Save(WeldalioHotKeyConfigfilePath);
			}
		}

		public static bool CheckKeyTypeIsChecked(KeyTypeEnum keyTypeEnum)
		{
			var document = GetUserHotKeyConfig();
			// Reads the value stored in the document, not EnableKeyType.
			return bool.Parse(document.SelectSingleNode("/MyHotKey/KeyTypeEnableConfig/" + keyTypeEnum.ToString()).Attributes["enable"].Value);
		}

		public static void ChangeKeyTypeStatus(KeyTypeEnum keyTypeEnum, bool status)
		{
			var document = GetUserHotKeyConfig();
			var keyElement = (XmlElement)document.SelectSingleNode(
					  "/MyHotKey/KeyTypeEnableConfig/" + keyTypeEnum.ToString());
			if (keyElement != null)
			{
				// Writes "True" or "False". EnableKeyType is updated straight away, but the
				// GlobalEnable flags of listed hotkeys are recomputed only by LoadHotKeyXml.
				keyElement.SetAttribute("enable", status.ToString());
			}
			document.Save(WeldalioHotKeyConfigfilePath);
			UpdateEnableKeyTypeList(keyTypeEnum, status);
		}

		/// <summary>
		/// 修改冲突提醒选项
		/// </summary>
		public static void ChangeConfilictWarnChecked(bool status)
		{
			var document = GetUserHotKeyConfig();
			var keyElement = (XmlElement)document.SelectSingleNode(
					  "/MyHotKey/ConfilictChecked");
			if (keyElement != null)
			{
				// Only the document changes here; the ConfilictChecked field keeps its value until
				// the next LoadHotKeyXml.
				keyElement.SetAttribute("ischecked", status.ToString());
			}
			document.Save(WeldalioHotKeyConfigfilePath);
		}

		/// <summary>
		/// 获取引导的显示状态
		/// </summary>
		public static bool GetIsGuideStatus(string type)
		{
			var document = GetUserHotKeyConfig();
			// type names a child of Guidance. This class creates icon, menuitem and hotkeyitem,
			// all set to true.
			return bool.Parse(document.SelectSingleNode("/MyHotKey/Guidance/" + type).Attributes["value"].Value);
		}

		/// <summary>
		/// 改变对应引导的显示状态 当前引导完成的状态
		/// </summary>
		public static void ChangeGuideStatus(string type)
		{
			var document = GetUserHotKeyConfig();
			var keyElement = (XmlElement)document.SelectSingleNode(
					  "/MyHotKey/Guidance/" + type);
			if (keyElement != null)
			{
				// Marks the guide as done. Apart from creating a missing Guidance block, this
				// class never sets a guide back to true.
				keyElement.SetAttribute("value", "false");
			}
			document.Save(WeldalioHotKeyConfigfilePath);
		}

		/// <summary>
		/// Records a global hot key that a view acted on, as an in-page keyboard action named after the
		/// hot key (the usage records' id-less form).
		/// </summary>
		public static void SendAction(HotkeyEnum hotkeyEnum)
		{
			WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.keyborad, BratenorUserInput.click, BratenorBurying.action, "快捷键", hotkeyEnum.ToString());
		}
	}
}
