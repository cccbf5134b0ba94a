/*
 * Reads product settings from Product.xml in the base folder into a shared instance that is
 * created the first time Current is read. The private constructor calls Init. If the file is
 * missing, Init shows a modal message, logs and ends the process. If parsing fails, including when
 * a required element is absent, it logs and ends the process as well. A read of Current may
 * therefore never return.
 */
using System;
using System.IO;
using System.Xml.Linq;

namespace CynoLix
{
    public class ProductInfo
    {

        private static ProductInfo _current;
        public static ProductInfo Current
        {
            get
            {
                if (_current == null)
                    _current = new ProductInfo();
                return _current;
            }
        }
        private string _productId = string.Empty;
        private string _productName = string.Empty;
        private string _defaultInstallPath = @"C:\Weldalio";
        private string _systemCoreFolderName = string.Empty;
        private string _installProtocolsUrl = string.Empty;
        private string _officialDownloadUrl = string.Empty;

        private ProductInfo()
        {
            this.Init();
        }

        public string ProductId { get => _productId; private set => _productId = value; }

        public string ProductName { get => _productName; private set => _productName = value; }

        public string DefaultInstallPath { get => _defaultInstallPath; private set => _defaultInstallPath = value; }

        public string SystemCoreFolderName { get => _systemCoreFolderName; private set => _systemCoreFolderName = value; }

        public string InstallProtocolsUrl { get => _installProtocolsUrl; private set => _installProtocolsUrl = value; }

        public string OfficialDownloadUrl { get => _officialDownloadUrl; private set => _officialDownloadUrl = value; }

        /// <summary>
        /// Public, so a second call re-reads the file and overwrites the properties of the same
        /// instance.
        /// </summary>
        public void Init()
        {
            try
            {
                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "Product.xml"))
                {
                    XElement productinfo = XElement.Load(AppDomain.CurrentDomain.BaseDirectory + "Product.xml");
                    // ProductId, ProductName, DefaultInstallPath and OfficialDownloadUrl are
                    // required. A missing Product element or a missing child throws
                    // NullReferenceException, and the catch block turns that into a process exit.
                    this.ProductId = productinfo.Element("Product").Element("ProductId").Value;
                    this.ProductName = productinfo.Element("Product").Element("ProductName").Value;
                    this.DefaultInstallPath = productinfo.Element("Product").Element("DefaultInstallPath").Value;
                    // This value and SystemCoreFolderName are optional. With ?., an absent element
                    // leaves the property null rather than empty.
                    this.InstallProtocolsUrl = productinfo.Element("Product").Element("InstallProtocolsUrl")?.Value;
                    this.SystemCoreFolderName = productinfo.Element("Product").Element("SystemCoreFolderName")?.Value;
                    this.OfficialDownloadUrl = productinfo.Element("Product").Element("OfficialDownloadUrl").Value;
                }
                else
                {
                    // ShowDialog blocks, so the user sees the message before the log line and the
                    // exit run.
                    new WeldalioMessageBox("提示", "缺少Product.xml文件，本次无法安装，请重新下载安装包！").ShowDialog();
                    Helps.OutPut("Product.xml 不存在");
                    Environment.Exit(0);                                        
                }
            }
            catch (Exception ee)
            {
                Helps.OutPut(ee.ToString());
                // Both failure paths exit with code 0, so the exit code alone does not show that
                // startup failed.
                Environment.Exit(0);
            }
        }
    }
}
