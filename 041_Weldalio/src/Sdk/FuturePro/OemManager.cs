/*
 * Reads per-installation branding and feature settings from users\FutureCommpany.ini under the
 * application base directory, section Commpany, through one shared lazily created instance. Each
 * getter checks for the file on every call and reads its key. It falls back to a fixed default
 * when the file is missing, the value is empty or unusable, or an exception is thrown. The
 * defaults are the built-in title, null for the company id and true for account opening.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using Weldalio.UI.Theming;
using Weldalio.Util;

namespace Weldalio.Sdk.FuturePro
{
    /// <summary>
    /// OEM客户端管理
    /// </summary>
    public class OemManager
    {

        private static OemManager _instance = null;

        private static object objLock = new object();

        /// <summary>
        /// 获取实例
        /// </summary>
        public static OemManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    // The lock is taken only while the instance is still null, and the second test
                    // stops two threads that both saw null from creating two instances.
                    lock (objLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new OemManager();
                        }
                    }
                }
                return _instance;
            }
        }

        private string _configPath;

        private OemManager()
        {
            var baseDirectory = ApplicationHelper.BaseDirectory;
            _configPath = Path.Combine(baseDirectory, @"users\FutureCommpany.ini");
        }

        public string GetTitleName()
        {
            try
            {
                if (!File.Exists(_configPath))
                {
                    return @"同花顺期货通";
                }
                // Section, key and default are passed as UTF-8 bytes, and the result is decoded as
                // UTF-8, taking the returned count as the number of bytes written into the
                // 1024-byte buffer.
                var encoding = "UTF-8";
                var buffer = new byte[1024];
                var count = WinApi.GetPrivateProfileString(Encoding.GetEncoding(encoding).GetBytes("Commpany"),
                    Encoding.GetEncoding(encoding).GetBytes("ProductName"),
                    Encoding.GetEncoding(encoding).GetBytes(""),
                    buffer, 1024, _configPath);
                var name = Encoding.GetEncoding(encoding).GetString(buffer, 0, count).Trim();
                return name.Length > 0 ? name : @"同花顺期货通";
            }
            catch (Exception)
            {
                return @"同花顺期货通";
            }
        }

        public string GetOEMCompanyID()
        {
            try
            {
                if (!File.Exists(_configPath))
                {
                    return null;
                }
                var buffer = new StringBuilder(1024);
                WinApi.GetPrivateProfileString("Commpany", "CommpanyID", "", buffer, 1024, _configPath);
                if (buffer.ToString().Length > 0)
                {
                    return buffer.ToString();
                }
            }
            catch (Exception)
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// 获取是否支持开通账户
        /// </summary>
        /// <returns></returns>
        public bool GetOpenAccountAvalible()
        {
            try
            {
                if (!File.Exists(_configPath))
                {
                    return true;
                }

                var buffer = new StringBuilder(1024);
                WinApi.GetPrivateProfileString("Commpany", "OpenAccount", "", buffer, 1024, _configPath);

                bool b;
                // Only a value bool.TryParse accepts decides the result: "false" gives false and
                // "True" gives true, while "0" or "no" fail to parse and fall through to true.
                if (buffer.ToString().Length > 0 && bool.TryParse(buffer.ToString(), out b))
                {
                    return b;
                }
            }
            catch (Exception)
            {
                return true;
            }

            return true;
        }



    }
}
