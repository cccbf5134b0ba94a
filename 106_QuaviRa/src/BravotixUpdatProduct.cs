/*
 * Loads product settings from a Product.xml next to the executable into one lazily created
 * ProductInfo, and defines ComponentItem to describe one update component. The first read of
 * Current builds the instance. Its constructor calls Init, which fills the product id, name,
 * download address and the component map. Only components with a non-empty name and a Type
 * attribute that Helps.GetComponentType accepts are kept. A missing file is only logged and the
 * defaults stay, while any parse failure is logged and ends the process with exit code 1.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace QuaviRa
{
    public class ProductInfo
    {
        private static ProductInfo _Current;

        static public ProductInfo Current
        {
            get
            {
                // The instance is created on first access, and every later read returns that same
                // instance.
                if (_Current == null)
                {
                    _Current = new ProductInfo();
                }
                return _Current;
            }
        }

        private string _ProductId = string.Empty;
        /// <summary>
        /// 产品id
        /// 不同产品id更新地址不同
        /// </summary>
        public string ProductId
        {
            get { return _ProductId ; }
            set { _ProductId = value; }
        }
        /// <summary>
        /// 产品名
        /// </summary>
        public string ProductName = string.Empty;
        /// <summary>
        /// 官网下载地址
        /// </summary>
        public string OfficialDownloadUrl = string.Empty;

        /// <summary>
        /// 组件名 类型
        /// </summary>
        public Dictionary<string, string> DicComponents = new Dictionary<string, string>();

        /// <summary>
        /// 构造函数
        /// </summary>
        private ProductInfo()
        {
            Init();
        }
        /// <summary>
        /// Init is public and can run again: it overwrites the scalar fields and adds to
        /// DicComponents without clearing it.
        /// </summary>
        public void Init()
        {
            try
            {
                var path = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Product.xml");
                if (System.IO.File.Exists(path))
                {
                    // If Product, ProductId, ProductName, OfficialDownloadUrl or ComponentItems is
                    // absent, Element returns null and the .Value access throws, which lands in
                    // the catch and exits.
                    XElement xe = XElement.Load(path);
                    ProductId = xe.Element("Product").Element("ProductId").Value;
                    ProductName = xe.Element("Product").Element("ProductName").Value;
                    OfficialDownloadUrl = xe.Element("Product").Element("OfficialDownloadUrl").Value;
                    var x = xe.Element("Product").Element("ComponentItems").Elements("Component");
                    foreach (var e in x)
                    {
                        // A Component element without a Type attribute also throws here and ends
                        // the process.
                        var Type = e.Attribute("Type").Value;
                        var ComponentName = e.Value;

                        string type;
                        // Example: Type="Cef" with text "browser" stores
                        // DicComponents["browser"]="Cef", while Type="Other" or empty text is
                        // skipped; a repeated name keeps the last entry's type.
                        if (ComponentName.Length > 0 && Helps.GetComponentType(Type, out type))
                        {
                            DicComponents[ComponentName] = type;
                        }
                    }
                }
                else
                {
                    Helps.OutPut("Product.xml 不存在");
                }
            }
            catch (Exception arg)
            {
                Helps.OutPut(arg.ToString());
                // Init runs inside the private constructor, so this exit can fire during the first
                // read of Current.
                System.Environment.Exit(1);
            }
        }
    }
    public class ComponentItem 
    {
        public string ItemType = "None";
        public string Name = string.Empty;
        public string ItemTypeValue = string.Empty;
        public string MD5 = string.Empty;
        public string UpdateUrl = string.Empty;
        public string ZipDownLoadPath = string.Empty;

        /// <summary>
        /// The parameter order is type, type value, name, md5 and url; ZipDownLoadPath is not set
        /// here and stays empty.
        /// </summary>
        public ComponentItem(string Type,string typevalue,string name, string md5, string updateurl)
        {
            this.ItemType = Type;
            this.ItemTypeValue = typevalue;
            this.Name = name;
            this.MD5 = md5;
            this.UpdateUrl = updateurl;
        }
    }
}
