/*
 * Keeps process-wide keyboard-trading state in static members: an order volume, an on/off flag,
 * the registered IKeyBoardOrder control and the key-binding map. The map is loaded once, on the
 * first read of KeyBoardOrderKeys, from the KeyBoardTradeConfigModel that ConfigAccessor returns.
 * Its stored strings are parsed into enums on load, and the reverse conversion writes the map back
 * when saving or resetting. Entries under Others are matched to OtherKeysConfig properties by
 * reflection on KeyBoardOrder value names. GetConfig maps a pressed key to its binding by
 * searching the loaded lists in a fixed order.
 */
using Jalsavan.KeyBoardTrade;
using Flight.Base;
using Weldalio.Interface;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using Jalsavan.Base;
using Jalsavan.Sdk;

namespace Weldalio.Sdk
{
    public class KeyBoardTradeManager
    {
        public static int Volumn { get; set; } = 1;
        public static bool IsOpenKeyBoradOrder { get; set; } = true;

        /// <summary>
        /// Holds at most one control. Each SetKeyBoardOrderUserControl call replaces the previous
        /// one and RemoveKeyBoardOrderUserControl clears it, so KeyBoardOrderUserControl may be
        /// null.
        /// </summary>
        static IKeyBoardOrder _keyBoardOrderUserControl;

        public static IKeyBoardOrder KeyBoardOrderUserControl => _keyBoardOrderUserControl;
        public static void SetKeyBoardOrderUserControl(IKeyBoardOrder keyBoardOrder)
        {
            _keyBoardOrderUserControl = keyBoardOrder;
        }
        public static void RemoveKeyBoardOrderUserControl()
        {
            _keyBoardOrderUserControl = null;
        }

        /// <summary>
        /// Stays null until KeyBoardOrderKeys is first read. ResetConfig replaces it directly
        /// without taking the lock.
        /// </summary>
        private static Interface.KeyBoardOrderKeys _keyBoardOrderKeys;
        private static readonly object lockhelper = new object();
        /// <summary>
        /// 键盘下单配置映射
        /// </summary>
        public static Interface.KeyBoardOrderKeys KeyBoardOrderKeys
        {
            get
            {
                // The unlocked null check skips the lock once the map is loaded. The second check
                // inside the lock keeps two threads that both saw null from loading twice.
                if (_keyBoardOrderKeys == null)
                {
                    lock (lockhelper)
                    {
                        if (_keyBoardOrderKeys == null)
                        {
                            // A failed load still yields a default object, so after this line the
                            // field is non-null and the load does not run again.
                            _keyBoardOrderKeys = LoadFromConfigAccessor();
                        }
                    }
                }

                return _keyBoardOrderKeys;
            }
        }

        /// <summary>
        /// Reads the stored model and converts it. Any exception from reading or converting is
        /// logged, and a new default KeyBoardOrderKeys is returned instead of the exception
        /// propagating.
        /// </summary>
        public static KeyBoardOrderKeys LoadFromConfigAccessor()
        {
            try
            {
                var config = AppService.ConfigAccessor.Get<KeyBoardTradeConfigModel>();
                return ConvertToKeyBoardOrderKeys(config);
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError($"加载键盘下单配置失败: {ex.Message}");
                return new KeyBoardOrderKeys(); // 返回默认配置
            }
        }

        /// <summary>
        /// Writes the current in-memory map through ConfigAccessor, not a freshly loaded copy.
        /// Exceptions are logged and swallowed, so the caller cannot tell whether the save worked.
        /// </summary>
        public static void SaveKeyBoardOrderKeysConfig()
        {
            try
            {
                var configModel = ConvertToConfigModel(_keyBoardOrderKeys);
                AppService.ConfigAccessor.Set(configModel);
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError($"保存键盘下单配置失败: {ex.Message}");
            }
        }
        /// <summary>
        /// A null model gives a default instance. Enum fields are parsed from their stored names
        /// with Enum.TryParse, and text that does not parse becomes None. For example, an OpenClose
        /// of "xyz" yields OpenOrClose.None, and GetConfig later skips that entry.
        /// </summary>
        private static KeyBoardOrderKeys ConvertToKeyBoardOrderKeys(KeyBoardTradeConfigModel config)
        {
            if (config == null)
                return new KeyBoardOrderKeys();

            var keys = new KeyBoardOrderKeys
            {
                IsOpenKeyBoard = config.IsOpenKeyBoard,
                IsSetNewPriceCenter = config.IsSetNewPriceCenter,
                IsShowKeyboardTips = config.IsShowKeyboardTips,
                IsAutoCancel = config.IsAutoCancel,
            };

            // When TradeKeys is null, the key lists stay as a new KeyBoardOrderKeys sets them up,
            // and only the four flags above come from the model.
            if (config.TradeKeys != null)
            {
                // 转换采购限量
                keys.Purchaselimits = config.TradeKeys.Purchaselimits.Select(c => new Purchaselimit
                {
                    Key = c.Key,
                    OpenOrCloseEnum = Enum.TryParse<OpenOrClose>(c.OpenClose, out var val) ? val : OpenOrClose.None,
                    OrderTypeEnum = Enum.TryParse<KeyBoardOrderType>(c.Price, out var val2) ? val2 : KeyBoardOrderType.None,
                }).ToList();

                // 转换卖出限量
                keys.SellLimits = config.TradeKeys.SellLimits.Select(c => new SellLimit
                {
                    Key = c.Key,
                    OpenOrCloseEnum = Enum.TryParse<OpenOrClose>(c.OpenClose, out var val) ? val : OpenOrClose.None,
                    OrderTypeEnum = Enum.TryParse<KeyBoardOrderType>(c.Price, out var val2) ? val2 : KeyBoardOrderType.None,
                }).ToList();

                // 转换手数加减
                keys.HandPlusOrReduces = config.TradeKeys.HandPlusOrReduces.Select(c => new HandPlusOrReduce
                {
                    Key = c.Key,
                    HandPlusOrReduceEnum = Enum.TryParse<HandPlusOrReduceType>(c.PlusOrReduce, out var val) ? val : HandPlusOrReduceType.None,
                    Hands = c.Hands
                }).ToList();

                // 转换固定手数
                keys.SpecifiedQuantitys = config.TradeKeys.SpecifiedQuantitys.Select(c => new SpecifiedQuantity
                {
                    Key = c.Key,
                    Hands = c.Hands
                }).ToList();

                // 转换加减倍数
                keys.PlusOrReduceMultiples = config.TradeKeys.PlusOrReduceMultiples.Select(c => new PlusOrReduceMultiple
                {
                    Key = c.Key,
                    Multiple = c.Multiple
                }).ToList();

                // 转换其他按键
                keys.OtherTradeBoardKeys = ConvertToOtherTradeBoardKeys(config.TradeKeys?.Others);
            }

            return keys;
        }
        /// <summary>
        /// Reverses ConvertToKeyBoardOrderKeys. Enums are stored by name through Enum.GetName, and
        /// a value with no defined name is stored as the text "None". That text parses back to None
        /// on the next load, so None survives a save and reload unchanged.
        /// </summary>
        private static KeyBoardTradeConfigModel ConvertToConfigModel(KeyBoardOrderKeys keys)
        {
            var config = new KeyBoardTradeConfigModel
            {
                IsOpenKeyBoard = keys.IsOpenKeyBoard,
                IsSetNewPriceCenter = keys.IsSetNewPriceCenter,
                IsShowKeyboardTips = keys.IsShowKeyboardTips,
                IsAutoCancel = keys.IsAutoCancel,
                TradeKeys = new TradeKeysConfig
                {
                    // 采购限量
                    Purchaselimits = keys.Purchaselimits.Select(k => new PurchaseLimitConfig
                    {
                        Key = k.Key,
                        OpenClose = Enum.GetName(typeof(OpenOrClose), k.OpenOrCloseEnum) ?? "None",
                        Price = Enum.GetName(typeof(KeyBoardOrderType), k.OrderTypeEnum) ?? "None",
                    }).ToList(),

                    // 卖出限量
                    SellLimits = keys.SellLimits.Select(k => new SellLimitConfig
                    {
                        Key = k.Key,
                        OpenClose = Enum.GetName(typeof(OpenOrClose), k.OpenOrCloseEnum) ?? "None",
                        Price = Enum.GetName(typeof(KeyBoardOrderType), k.OrderTypeEnum) ?? "None",
                    }).ToList(),

                    // 手数加减
                    HandPlusOrReduces = keys.HandPlusOrReduces.Select(k => new HandPlusOrReduceConfig
                    {
                        Key = k.Key,
                        PlusOrReduce = Enum.GetName(typeof(HandPlusOrReduceType), k.HandPlusOrReduceEnum) ?? "None",
                        Hands = k.Hands
                    }).ToList(),

                    // 固定手数
                    SpecifiedQuantitys = keys.SpecifiedQuantitys.Select(k => new SpecifiedQuantityConfig
                    {
                        Key = k.Key,
                        Hands = k.Hands
                    }).ToList(),

                    // 加减倍数
                    PlusOrReduceMultiples = keys.PlusOrReduceMultiples.Select(k => new PlusOrReduceMultipleConfig
                    {
                        Key = k.Key,
                        Multiple = k.Multiple
                    }).ToList(),

                    // 其他按键
                    Others = ConvertToOtherKeysConfig(keys.OtherTradeBoardKeys)
                }
            };

            return config;
        }

        /// <summary>
        /// Walks every KeyBoardOrder value in Enum.GetValues order. It keeps only the values whose
        /// same-named OtherKeysConfig property holds a KeyConfig with a non-empty Key. A null
        /// config gives an empty list.
        /// </summary>
        private static List<OtherTradeBoardKey> ConvertToOtherTradeBoardKeys(OtherKeysConfig others)
        {
            var result = new List<OtherTradeBoardKey>();
            if (others == null)
                return result;

            // 遍历所有 KeyBoardOrder 枚举值，匹配对应的属性
            foreach (KeyBoardOrder orderType in Enum.GetValues(typeof(KeyBoardOrder)))
            {
                // The enum member's name is the lookup key. If an enum member and an
                // OtherKeysConfig property no longer share a name, that binding is left out with
                // no error.
                string propertyName = orderType.ToString();
                string keyValue = GetOtherKeyValue(others, propertyName);

                if (!string.IsNullOrEmpty(keyValue))
                {
                    result.Add(new OtherTradeBoardKey
                    {
                        KeyBoarmibeLixum = orderType,
                        Key = keyValue
                    });
                }
            }

            return result;
        }
        private static string GetOtherKeyValue(OtherKeysConfig others, string propertyName)
        {
            // Type.GetProperty(string) finds only a public property with exactly this name. A
            // missing property, a property whose value is not a KeyConfig, or a null value all
            // return null.
            var propInfo = typeof(OtherKeysConfig).GetProperty(propertyName);
            if (propInfo != null)
            {
                var keyConfig = propInfo.GetValue(others) as KeyConfig;
                return keyConfig?.Key;
            }
            return null;
        }
        /// <summary>
        /// Starts from a new OtherKeysConfig and sets one KeyConfig per entry. Properties with no
        /// entry keep their initial values. When two entries share an enum value, the later entry
        /// wins.
        /// </summary>
        private static OtherKeysConfig ConvertToOtherKeysConfig(List<OtherTradeBoardKey> otherKeys)
        {
            var others = new OtherKeysConfig();

            if (otherKeys == null)
                return others;

            // 根据枚举类型反射设置对应属性
            foreach (var otherKey in otherKeys)
            {
                string propertyName = otherKey.KeyBoarmibeLixum.ToString();
                var propInfo = typeof(OtherKeysConfig).GetProperty(propertyName);

                // The exact type check keeps SetValue from failing on a property of some other
                // type; such entries are dropped.
                if (propInfo != null && propInfo.PropertyType == typeof(KeyConfig))
                {
                    propInfo.SetValue(others, new KeyConfig { Key = otherKey.Key });
                }
            }

            return others;
        }
        /// <summary>
        /// Returns the first binding for key, checking the lists in this order: purchase, hand
        /// plus/reduce, sell, fixed hands, multiples, others. A blank key or no match returns null.
        /// Entries with a None enum, or with Hands or Multiple equal to zero, are skipped, so an
        /// incomplete binding never claims a key. If one key is a complete binding in both the
        /// purchase and sell lists, the purchase entry is returned.
        /// </summary>
        public static KeyboardConfig GetConfig(string key)
        {
            // string.Equals(string) compares ordinally and is case-sensitive, so "f1" does not
            // match a binding stored as "F1".
            KeyboardConfig config = KeyBoardOrderKeys.Purchaselimits.Find(O =>
                            !string.IsNullOrWhiteSpace(key)
                            && O.OpenOrCloseEnum != OpenOrClose.None
                            && O.OrderTypeEnum != KeyBoardOrderType.None
                            && key.Equals(O.Key));
            if (config != null) return config;
            config = KeyBoardOrderKeys.HandPlusOrReduces.Find(O =>
                            !string.IsNullOrWhiteSpace(key)
                            && O.HandPlusOrReduceEnum != HandPlusOrReduceType.None
                            && key.Equals(O.Key));
            if (config != null) return config;
            config = KeyBoardOrderKeys.SellLimits.Find(O =>
                            !string.IsNullOrWhiteSpace(key)
                            && O.OpenOrCloseEnum != OpenOrClose.None
                            && O.OrderTypeEnum != KeyBoardOrderType.None
                            && key.Equals(O.Key));
            if (config != null) return config;
            config = KeyBoardOrderKeys.SpecifiedQuantitys.Find(O =>
                            !string.IsNullOrWhiteSpace(key)
                            && O.Hands != 0
                            && key.Equals(O.Key));
            if (config != null) return config;
            config = KeyBoardOrderKeys.PlusOrReduceMultiples.Find(O =>
                            !string.IsNullOrWhiteSpace(key)
                            && O.Multiple != 0
                            && key.Equals(O.Key));
            if (config != null) return config;
            // Other keys need only a matching key; there is no completeness check.
            config = KeyBoardOrderKeys.OtherTradeBoardKeys.Find(O =>
                            !string.IsNullOrWhiteSpace(key)
                            && key.Equals(O.Key));
            return config;
        }
        /// <summary>
        /// Replaces the map with defaults, with IsAutoCancel set to false, and saves it at once, so
        /// the stored config is overwritten as well.
        /// </summary>
        public static void ResetConfig()
        {
            _keyBoardOrderKeys = new KeyBoardOrderKeys()
            {
                IsAutoCancel = false,
            };
            SaveKeyBoardOrderKeysConfig();
        }
    }

}
