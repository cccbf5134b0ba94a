/*
 * Maps keyboard shortcuts to table actions. The constructor reads an embedded JSON resource into a
 * dictionary keyed by a modifier code and a key name. HandleKeyDown builds the same key from a WPF
 * key event and, on a hit, invokes the public TableBussinessFunction method of that name by
 * reflection on a new instance. Both sides weight the modifiers the same way (Alt 1, Ctrl 2, Shift
 * 4), so the two sums must stay in step.
 */
using Weldalio.Widgets.WeldalioTable;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Weldalio.Widgets.WeldalioTable
{
    public class KeyBoardManager
    {
        /// <summary>
        /// Keys have the form "modifierSum|KeyName", for example "6|F5" for Ctrl+Shift+F5, and each
        /// value is a method name on TableBussinessFunction.
        /// </summary>
        private Dictionary<String, String> _dicKeysToFunctionName = new Dictionary<String, String>();

        public KeyBoardManager()
        {
            LoadKeysConfig();
        }

        private void LoadKeysConfig()
        {
            var resourceName = @"Weldalio.Widgets.WeldalioTable.Bussiness.Common.GeneralKeysConfig.json";
            var assembly = typeof(KeyBoardManager).Assembly;
            // If no embedded resource has this name, the stream is null, the StreamReader
            // constructor throws, and construction fails.
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            using (StreamReader reader = new StreamReader(stream))
            {
                dynamic d = JsonConvert.DeserializeObject(reader.ReadToEnd());
                foreach (var item in d.Shortcuts)
                {
                    String strKeys = (String)item.Control;
                    String strKey = (String)item.Key;
                    String strFunction = (String)item.Action;
                    var strKeyInfo = strKeys.Split("+");
                    int iFlag = 0;
                    // Tokens other than Ctrl, Alt and Shift add nothing, and an empty Control
                    // string gives 0, which is a shortcut with no modifiers.
                    foreach (var strKeyIn in strKeyInfo)
                    {
                        if (strKeyIn == "Ctrl")
                        {
                            iFlag += 2;
                        }
                        else if (strKeyIn == "Alt")
                        {
                            iFlag++;
                        }
                        else if (strKeyIn == "Shift")
                        {
                            iFlag += 4;
                        }
                    }
                    // The indexer replaces an earlier entry with the same key, so the last
                    // matching shortcut in the file wins rather than throwing.
                    _dicKeysToFunctionName[$"{iFlag}|{strKey}"] = strFunction;
                    //覆盖
                    if (item.Key1 != null)
                    {
                        String strKey1 = (String)item.Key1;
                        _dicKeysToFunctionName[$"{iFlag}|{strKey1}"] = strFunction;
                    }
                }
            }
        }

        public bool HandleKeyDown(System.Windows.Input.KeyEventArgs e, TableFunctionParameter Parameter)
        {
            int iModifierKeyValue = 0;
            var modifierKeys = e.KeyboardDevice.Modifiers;
            if (modifierKeys.HasFlag(System.Windows.Input.ModifierKeys.Control))
            {
                iModifierKeyValue += 2;
            }
            if (modifierKeys.HasFlag(System.Windows.Input.ModifierKeys.Alt))
            {
                iModifierKeyValue += 1;
            }
            if (modifierKeys.HasFlag(System.Windows.Input.ModifierKeys.Shift))
            {
                iModifierKeyValue += 4;
            }
            String strModifierKeyPrefix = $"{iModifierKeyValue}|";
            String strKey = $"{e.Key}";
            // While Alt is held, WPF reports Key.System and puts the real key in SystemKey, so the
            // name is taken from there to match entries such as "1|F4".
            if (e.Key == System.Windows.Input.Key.System)
            {
                strKey = $"{e.SystemKey}";
            }
            String strFunctionNameKey = $"{strModifierKeyPrefix}{strKey}";
            String strFunctionName;
            if (_dicKeysToFunctionName.TryGetValue(strFunctionNameKey, out strFunctionName))
            {
                // Only a public method with exactly this name runs, and an unknown name is
                // silently skipped.
                MethodInfo methodInfo = typeof(TableBussinessFunction).GetMethod(strFunctionName);
                if (methodInfo != null)
                {
                    if (strFunctionName == "GotoPageMultiStockPage")
                    {
                        var pattern = @"\d+";
                        // The digits come from the name of e.Key. A key named "D4" gives 4, the
                        // table maps that to 2, and the method receives (Parameter, 2, 2). A
                        // number that is not in the table invokes nothing.
                        MatchCollection matches = Regex.Matches($"{e.Key}", pattern);
                        if (matches.Count > 0) //正则写得好的话 不会发生
                        {
                            Match firstMatch = matches[0];
                            Dictionary<int, int> numbers = new Dictionary<int, int>();
                            numbers.Add(4, 2);
                            numbers.Add(9, 3);
                            numbers.Add(6, 4);
                            var iVisibleStockCount = Convert.ToInt32(firstMatch.Value);
                            int iMultiStockPageItemCount;
                            if (numbers.TryGetValue(iVisibleStockCount, out iMultiStockPageItemCount))
                            {
                                object[] parameters = new object[] { Parameter, iMultiStockPageItemCount, iMultiStockPageItemCount };
                                TableBussinessFunction sc = new TableBussinessFunction();
                                methodInfo.Invoke(sc, parameters);
                            }
                        }
                    }
                    else
                    {
                        // Every other action must take a single TableFunctionParameter argument,
                        // or Invoke throws.
                        object[] parameters = new object[] { Parameter };
                        TableBussinessFunction sc = new TableBussinessFunction();
                        methodInfo.Invoke(sc, parameters);
                    }
                }
            }
            // Returns true whether or not a shortcut matched or ran.
            return true;
        }
    }
}
