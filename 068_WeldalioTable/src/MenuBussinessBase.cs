using System;
using System.IO;
using System.Windows.Controls;
using System.Xml;
using Weldalio.Widgets.WeldalioTable;

namespace Weldalio.Table
{
    /// <summary>
    /// Builds a table's context menu from a menu configuration (/config/menuItem nodes with Name and
    /// HeaderKey), given as text (SetConfigContent) or embedded in the menu type's assembly under
    /// GetConfigPath(). A clicked item runs the table command registered under its Name
    /// (TableCommandFunctionManager) with the menu's TableFunctionParameter.
    /// </summary>
    public abstract class MenuBussinessBase : IMenuFactory
    {
        protected Type typeofObject;
        private string _configContent;

        protected MenuBussinessBase(Type typeofObject)
        {
            this.typeofObject = typeofObject;
        }

        public TableFunctionParameter TableFunctionParameter { get; set; }

        public void SetFunctionParameter(TableFunctionParameter functionParameter)
        {
            TableFunctionParameter = functionParameter;
        }

        /// <summary>
        /// Menu configuration text that replaces the embedded one.
        /// </summary>
        public void SetConfigContent(string configContent)
        {
            _configContent = configContent;
        }

        public virtual ContextMenu CreateContextMenu()
        {
            var contextMenu = new ContextMenu();
            string content = _configContent ?? ReadEmbeddedConfig();
            // Without a configuration the menu is empty.
            if (string.IsNullOrEmpty(content)) return contextMenu;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(content);
            foreach (XmlNode node in doc.SelectNodes("/config/menuItem"))
            {
                string name = node.Attributes["Name"].Value;
                var menuItem = new MenuItem { Tag = name };
                menuItem.SetResourceReference(MenuItem.HeaderProperty, node.Attributes["HeaderKey"].Value);
                // Special items handle their own clicks.
                if (!AppendSpecialMenu(name, menuItem))
                {
                    menuItem.Click += (sender, e) => _ = TableCommandFunctionManager.InvokeFunction(name, TableFunctionParameter);
                }
                contextMenu.Items.Add(menuItem);
            }
            return contextMenu;
        }

        public virtual bool AppendSpecialMenu(string MenuName, MenuItem menuItem)
        {
            return false;
        }

        public abstract string GetConfigPath();

        private string ReadEmbeddedConfig()
        {
            using (Stream stream = typeofObject.Assembly.GetManifestResourceStream(GetConfigPath()))
            {
                if (stream == null) return null;
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// A menu item whose header is a TextBlock bound to the resource key.
        /// </summary>
        public static MenuItem GetMenuItem(string Key)
        {
            var textBlock = new TextBlock();
            textBlock.SetResourceReference(TextBlock.TextProperty, Key);
            return new MenuItem { Header = textBlock };
        }
    }
}
