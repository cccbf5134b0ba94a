/*
 * Base for table context menus: reads an XML resource embedded in this assembly and creates one
 * MenuItem per /config/menuItem node. For each item it calls the AppendSpecialMenu and
 * AppendMenuOperation hooks so that subclasses can change it. Items not claimed as special are
 * dispatched by name on click: the item's Tag is looked up as a public method of
 * TableBussinessFunction and invoked with the shared TableFunctionParameter. Subclasses pick the
 * resource by overriding GetConfigPath.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table;
using Weldalio.UI.Attach;
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace Weldalio.Widgets.WeldalioTable
{
    public class MenuBussinessBase : IMenuFactory
    {
        protected Type typeofObject;
        public MenuBussinessBase(Type typeofObject)
        {
            this.typeofObject = typeofObject;
        }
        public TableFunctionParameter TableFunctionParameter { get; set; }
        /// <summary>
        /// 给所有的类型指定菜单操作数据类型
        /// </summary>
        /// <param name="functionParameter">所有操作菜单的参数</param>
        public void SetFunctionParameter(TableFunctionParameter functionParameter)
        {
            TableFunctionParameter = functionParameter;
        }

        /// <summary>
        /// 创建右击菜单，并加到表格的上下文
        /// </summary>
        public virtual ContextMenu CreateContextMenu()
        {
            return LoadMenuItemsFromConfig();
        }

        public virtual void AppendMenuOperation(string MenuName, MenuItem menuItem)
        {
        }

        public virtual bool AppendSpecialMenu(string MenuName, MenuItem menuItem)
        {
            return false;
        }

        protected ContextMenu LoadMenuItemsFromConfig()
        {
            var contextMenu = new ContextMenu();

            // The resource is looked up in the assembly holding MenuBussinessBase, whatever
            // assembly a subclass lives in; a missing resource yields an empty menu.
            using (var stream = typeof(MenuBussinessBase).Assembly.GetManifestResourceStream(GetConfigPath()))
            {
                if (stream != null)
                {
                    using (var reader = new StreamReader(stream))
                    {
                        var xmlContent = reader.ReadToEnd();
                        XmlDocument doc = new XmlDocument();
                        doc.LoadXml(xmlContent);

                        string menuItemsXPath = "/config/menuItem";

                        foreach (XmlNode node in doc.SelectNodes(menuItemsXPath))
                        {
                            // Every node needs both Name and HeaderKey attributes; a missing one
                            // makes the indexer return null and this line throw.
                            string name = node.Attributes["Name"].Value;
                            string headerKey = node.Attributes["HeaderKey"].Value;

                            var menuItem = new MenuItem();
                            // A resource reference keeps the header following later changes to
                            // that resource.
                            menuItem.SetResourceReference(MenuItem.HeaderProperty, headerKey);
                            menuItem.Tag = name;
                            // The special hook runs before the item is added; AppendMenuOperation
                            // runs after, so it sees an item already in the menu.
                            if (!AppendSpecialMenu(name, menuItem))
                            {
                                menuItem.Click += OnCommonMenuClick;
                            }
                            contextMenu.Items.Add(menuItem);
                            AppendMenuOperation(name, menuItem);
                        }
                    }
                }
            }
            return contextMenu;
        }
        public virtual string GetConfigPath()
        {
            return "Weldalio.Widgets.WeldalioTable.Bussiness.CommonMenuConfig.xml";

        }
        /// <summary>
        /// Finds the method by name alone, so a configured Name must match one public
        /// TableBussinessFunction method taking just a TableFunctionParameter. For example, Tag
        /// "ShowBelongs" invokes ShowBelongs(parameter) on a new instance; an unknown name does
        /// nothing.
        /// </summary>
        public void OnCommonMenuClick(object obj, EventArgs e)
        {
            if (obj is MenuItem)
            {
                var funcName = (obj as MenuItem).Tag.ToString();
                if (!string.IsNullOrEmpty(funcName))
                {
                    var mi = typeof(TableBussinessFunction).GetMethod(funcName);
                    if (mi != null)
                    {
                        var paramArray = new object[] { TableFunctionParameter };
                        TableBussinessFunction bussiness = new TableBussinessFunction();
                        mi.Invoke(bussiness, paramArray);
                    }
                }
            }
        }

        /// <summary>
        /// Builds an item whose header is a TextBlock bound to the resource key; no click handler
        /// is attached.
        /// </summary>
        public static MenuItem GetMenuItem(string Key)
        {
            var startOfflineItem = new MenuItem();
            var textBlock = new TextBlock();
            textBlock.SetResourceReference(TextBlock.TextProperty, Key);
            startOfflineItem.Header = textBlock;
            return startOfflineItem;
        }
    }
}
