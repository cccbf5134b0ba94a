using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The running product's id and name. The product's application sets its id, then <see cref="Init"/>
    /// reads Product.xml beside the program (the file that the installer ships:
    /// <c>&lt;Weldalio&gt;&lt;Product&gt;&lt;ProductId/&gt;&lt;ProductName/&gt;...</c>).
    /// </summary>
    public class ProductInfo
    {
        public static ProductInfo Current { get; } = new ProductInfo();

        public string ProductId { get; set; } = string.Empty;

        public string ProductName { get; set; } = string.Empty;

        /// <summary>The product's limit on the self-stock list, as the file writes it (empty where it gives none).</summary>
        public string SelfStockMaxCount { get; set; } = string.Empty;

        /// <summary>The address of the update check (the version server that the sign-in's passport names).</summary>
        public string CheckUrl { get; set; } = string.Empty;

        /// <summary>
        /// Takes the id and the name that the file gives (a value the file lacks stays as it was;
        /// a missing or unreadable file changes nothing), then runs <paramref name="loaded"/>, which
        /// may read them.
        /// </summary>
        public void Init(string path, Action loaded)
        {
            try
            {
                if (File.Exists(path))
                {
                    var product = XElement.Load(path).Element("Product");
                    ProductId = product?.Element("ProductId")?.Value ?? ProductId;
                    ProductName = product?.Element("ProductName")?.Value ?? ProductName;
                    SelfStockMaxCount = product?.Element("SelfStockMaxCount")?.Value ?? SelfStockMaxCount;
                    var components = product?.Element("ComponentItems");
                    if (components != null) Components = components.Elements("Component").Select(it => it.Value.Trim()).Where(it => it.Length > 0).ToList();
                    var authCenters = product?.Element("AuthCenterItems");
                    if (authCenters != null) AuthCenterItems = authCenters.Elements("AuthCenterItem").Select(it => new AuthCenterItem(it)).Where(it => it.Url.Length > 0).ToList();
                }
            }
            catch (Exception e)
            {
                Weldalio.Core.Protocols.Logger.Error("ProductInfo.Init " + path + ": " + e.Message);
            }
            loaded?.Invoke();
        }

        /// <summary>The product's installed components (Product/ComponentItems/Component, as the updater reads them).</summary>
        public List<string> Components { get; private set; } = new List<string>();

        /// <summary>The sign-in center's addresses (Product/AuthCenterItems; none where the file gives none).</summary>
        public List<AuthCenterItem> AuthCenterItems { get; private set; } = new List<AuthCenterItem>();

        /// <summary>
        /// The components as the update check sends them: their names joined by commas.
        /// </summary>
        public string GetComponent()
        {
            return string.Join(",", Components);
        }

        /// <summary>
        /// The B2B editions' ids all begin with "WeldalioB2B" (the consumer product is "WeldalioB2C").
        /// </summary>
        public bool IsB2BProduct()
        {
            return ProductId.StartsWith("WeldalioB2B", StringComparison.Ordinal);
        }
    }
}
