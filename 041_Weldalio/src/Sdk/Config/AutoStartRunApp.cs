using System;
using System.Reflection;
using System.Windows.Controls;
using Microsoft.Win32;

namespace Weldalio.Sdk.Config
{
    /// <summary>
    /// The "start with Windows" box of the base settings (the settings view
    /// and <see cref="GeneralPreferencesSettings"/>). The program starts with the user's session when
    /// the current user's Run key holds a value under the product's name with the program's path;
    /// ticking the box writes that value, clearing it removes it.
    /// </summary>
    public class AutoStartRunApp : CheckBox
    {
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

        public AutoStartRunApp()
        {
            IsChecked = IsAutoStart(ProductInfo.Current.ProductName);
            Click += (sender, e) =>
            {
                // A value that could not be written leaves the box showing what the key holds.
                if (!SetEnabled(IsChecked == true))
                    IsChecked = IsAutoStart(ProductInfo.Current.ProductName);
            };
        }

        public static bool IsAutoStart(string productName)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RunKey))
                    return !string.IsNullOrEmpty(key?.GetValue(productName) as string);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Writes or removes the product's Run value; false when the key cannot be changed.</summary>
        public static bool SetEnabled(bool enabled)
        {
            string productName = ProductInfo.Current.ProductName;
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RunKey))
                {
                    if (enabled)
                        key.SetValue(productName, "\"" + (Assembly.GetEntryAssembly()?.Location ?? string.Empty) + "\"");
                    else
                        key.DeleteValue(productName, false);
                }
                return IsAutoStart(productName) == enabled;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
