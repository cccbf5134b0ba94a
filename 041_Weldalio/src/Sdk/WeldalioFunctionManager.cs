using System;
using System.IO;
using Weldalio.Context.Misc;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The user's function switches and remembered sizes ("IsBTSShow", "BondsMarketWidth", ...):
    /// text values under their keys in users\config\WeldalioFunction.json, saved on each change.
    /// A key the user never set reads its default, the value under that key in the program's own
    /// config\WeldalioFunction.json beside it (bad_value when neither holds it).
    /// </summary>
    public class WeldalioFunctionManager : personal_center, IWeldalioFunctionManager
    {
        public static readonly WeldalioFunctionManager instance = new WeldalioFunctionManager(
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", "config", "WeldalioFunction.json"),
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config", "WeldalioFunction.json"));

        private readonly personal_center defaults;

        public WeldalioFunctionManager(string filePath, string defaultsPath) : base(filePath)
        {
            defaults = new personal_center(defaultsPath);
        }

        public new string GetValue(string configuration)
        {
            var value = base.GetValue(configuration);
            return value == bad_value ? GetDefaultValue(configuration) : value;
        }

        public string GetDefaultValue(string key)
        {
            return defaults.GetValue(key);
        }
    }
}
