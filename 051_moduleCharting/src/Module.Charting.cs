using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Xml;
using Weldalio.Sdk;
using Weldalio.Core;

namespace Module.Charting
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [DebuggerNonUserCode]
    internal class Resource
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resource()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Module.Charting.Resource", typeof(Resource).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static Bitmap chengya 
        {
            get 
            {
                return ((Bitmap)(ResourceManager.GetObject("chengya", resourceCulture)));
            }
        }
    
        internal static Bitmap chengya_anly 
        {
            get 
            {
                return ((Bitmap)(ResourceManager.GetObject("chengya_anly", resourceCulture)));
            }
        }
    
        internal static Bitmap chengya_anly_dis 
        {
            get 
            {
                return ((Bitmap)(ResourceManager.GetObject("chengya_anly_dis", resourceCulture)));
            }
        }
    
        internal static Bitmap chengya_anly_over 
        {
            get 
            {
                return ((Bitmap)(ResourceManager.GetObject("chengya_anly_over", resourceCulture)));
            }
        }
    
        internal static Bitmap chengya_over 
        {
            get 
            {
                return ((Bitmap)(ResourceManager.GetObject("chengya_over", resourceCulture)));
            }
        }
    
        internal static Bitmap circle 
        {
            get 
            {
                return ((Bitmap)(ResourceManager.GetObject("circle", resourceCulture)));
            }
        }
    
        internal static Bitmap circle_over 
        {
            get 
            {
                return ((Bitmap)(ResourceManager.GetObject("circle_over", resourceCulture)));
            }
        }
    
        internal static Bitmap delete 
        {
            get 
            {
                return ((Bitmap)(ResourceManager.GetObject("delete", resourceCulture)));
            }
        }
    
        internal static Bitmap delete_over 
        {
            get 
            {
                return ((Bitmap)(ResourceManager.GetObject("delete_over", resourceCulture)));
            }
        }
    
        internal static byte[] Ellipse 
        {
            get 
            {
                return ((byte[])(ResourceManager.GetObject("Ellipse", resourceCulture)));
            }
        }
    
        internal static Bitmap eraser 
        {
            get 
            {
                return ((Bitmap)(ResourceManager.GetObject("eraser", resourceCulture)));
            }
        }
    
        internal static byte[] eraser_cur 
        {
            get 
            {
                return ((byte[])(ResourceManager.GetObject("eraser_cur", resourceCulture)));
            }
        }
    
        internal static byte[] eraser_hit 
        {
            get 
            {
                return ((byte[])(ResourceManager.GetObject("eraser_hit", resourceCulture)));
            }
        }
    
        internal static Bitmap eraser_over 
        {
            get 
            {
                return ((Bitmap)(ResourceManager.GetObject("eraser_over", resourceCulture)));
            }
        }
    
        internal static Bitmap golden 
        {
            get 
            {
                return ((Bitmap)(ResourceManager.GetObject("golden", resourceCulture)));
            }
        }
    
        internal static Bitmap golden_dis 
        {
            get 
            {
                return ((Bitmap)(ResourceManager.GetObject("golden_dis", resourceCulture)));
            }
        }
    
        internal static Bitmap golden_over 
        {
            get 
            {
                return ((Bitmap)(ResourceManager.GetObject("golden_over", resourceCulture)));
            }
        }
    
        internal static byte[] hand 
        {
            get 
            {
                return ((byte[])(ResourceManager.GetObject("hand", resourceCulture)));
            }
        }
    
        internal static byte[] handgrab 
        {
            get 
            {
                return ((byte[])(ResourceManager.GetObject("handgrab", resourceCulture)));
            }
        }
    
        internal static byte[] pen 
        {
            get 
            {
                return ((byte[])(ResourceManager.GetObject("pen", resourceCulture)));
            }
        }
    
        internal static byte[] Line 
        {
            get 
            {
                return ((byte[])(ResourceManager.GetObject("Line", resourceCulture)));
            }
        }
    
        internal static byte[] Pencil 
        {
            get 
            {
                return ((byte[])(ResourceManager.GetObject("Pencil", resourceCulture)));
            }
        }
    
        internal static byte[] PolyHandle 
        {
            get 
            {
                return ((byte[])(ResourceManager.GetObject("PolyHandle", resourceCulture)));
            }
        }
    
        internal static Bitmap rectangel 
        {
            get 
            {
                return ((Bitmap)(ResourceManager.GetObject("rectangel", resourceCulture)));
            }
        }
    
        internal static Bitmap rectangel_over 
        {
            get 
            {
                return ((Bitmap)(ResourceManager.GetObject("rectangel_over", resourceCulture)));
            }
        }
    
        internal static byte[] Rectangle 
        {
            get 
            {
                return ((byte[])(ResourceManager.GetObject("Rectangle", resourceCulture)));
            }
        }
    
        internal static byte[] Text 
        {
            get 
            {
                return ((byte[])(ResourceManager.GetObject("Text", resourceCulture)));
            }
        }
    
        internal static Bitmap texticon 
        {
            get 
            {
                return ((Bitmap)(ResourceManager.GetObject("texticon", resourceCulture)));
            }
        }
    
        internal static Bitmap texticon_over 
        {
            get 
            {
                return ((Bitmap)(ResourceManager.GetObject("texticon_over", resourceCulture)));
            }
        }
    
        internal static Bitmap xianduan 
        {
            get 
            {
                return ((Bitmap)(ResourceManager.GetObject("xianduan", resourceCulture)));
            }
        }
    
        internal static Bitmap xianduan_over 
        {
            get 
            {
                return ((Bitmap)(ResourceManager.GetObject("xianduan_over", resourceCulture)));
            }
        }
    }

    public class RightManager
    {
        private static String file_path = null;
        private static string dic = null;
        private static XmlDocument notes_xml = null;

        public static RightManager instance = new RightManager();
        
        public delegate void RightHandler(object o, RightArgs right);
        public event RightHandler notifyrightchanged;

        private string get_user_config_path()
        {
            if (file_path != null)
            {
                return file_path;
            }

            string cur_user = get_current_user_name();
            dic = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"users", cur_user, @"config");
            file_path = Path.Combine(dic, @"config.xml");
            return file_path;
        }

        private string get_current_user_name()
        {
            return Weldalio.Sdk.DataService.Current.auth_info.UserAccount;
        }

        private XmlDocument get_user_config_doc()
        {
            if (notes_xml == null)
            {
                if (File.Exists(get_user_config_path()))
                {

                    notes_xml = new XmlDocument();

                    try
                    {
                        notes_xml.Load(get_user_config_path());
                    }
                    catch (Exception  ex)
                    {
                        notes_xml = null;
                        return create_config_doc();
                    }
                    
                }

                else
                {
                    return create_config_doc();
                }
            }

            return notes_xml;
        }

        private XmlDocument create_config_doc()
        {

            if (notes_xml == null)
            {
                notes_xml = new XmlDocument();

                XmlElement rootNode = notes_xml.CreateElement("weldalio");
                notes_xml.AppendChild(rootNode);

                XmlElement cfg_flag = notes_xml.CreateElement("config_flag");
                rootNode.AppendChild(cfg_flag);

                XmlElement fuquan_item = notes_xml.CreateElement("item");
                cfg_flag.AppendChild(fuquan_item);

                XmlElement empty_item = notes_xml.CreateElement("item");
                cfg_flag.AppendChild(empty_item);

                XmlAttribute fuquan_name_attr = notes_xml.CreateAttribute("name");
                fuquan_name_attr.Value = "fuquan_state";

                fuquan_item.Attributes.Append(fuquan_name_attr);

                XmlAttribute fuquan_value_attr = notes_xml.CreateAttribute("value");
                fuquan_value_attr.Value = "1,0";

                fuquan_item.Attributes.Append(fuquan_value_attr);

                Directory.CreateDirectory(get_dic());
                File.Create(get_user_config_path()).Close();

                try
                {
                    notes_xml.Save(get_user_config_path());
                }
                catch
                {

                }

                return notes_xml;

            }

            return notes_xml;
        }

        private string get_dic()
        {
            return dic;
        }

        public string get_key_value(string key)
        {
            string value = string.Empty;
            var doc = get_user_config_doc();
            if(doc != null)
            {
                string xor = string.Format("/weldalio/config_flag/item[@name='{0}']", key);
                var node = doc.SelectSingleNode(xor);
                if(node != null)
                {
                    var attri = node.Attributes["value"];
                    if(attri != null)
                    {
                        value = attri.Value;
                    }
                }
                
            }

            return value;
        }


        public Weldalio.Core.RightArgs GetRight(string value)
        {
            Weldalio.Core.RightArgs right = new Weldalio.Core.RightArgs();

            if (value.Contains(","))
            {
                right.Status = Weldalio.Core.RightStatus.None;
                string[] vals = value.Split(',');
                if(vals[0] == "1") {
                    right.Status = Weldalio.Core.RightStatus.Forward;
                }
                if (vals[0] == "2")
                {
                    right.Status = Weldalio.Core.RightStatus.Backward;
                }
                if (!String.IsNullOrEmpty(vals[1]))
                {
                    if(vals[1] == "0")
                    {
                        right.IsVolumeExclude = false;
                    }
                    if (vals[1] == "1")
                    {
                        right.IsVolumeExclude = true;
                    }
                }

                return right;
            }
            else
            {

                right.Status = Weldalio.Core.RightStatus.None;
                if (value == "1")
                {
                    right.Status = Weldalio.Core.RightStatus.Forward;
                }
                if (value == "2")
                {
                    right.Status = Weldalio.Core.RightStatus.Backward;
                }

                return right;
            }
        }

        public string SetRight(Weldalio.Core.RightArgs opt)
        {
            string value = "{0},{1}";
            string state = string.Empty;

            switch (opt.Status)
            {
                case Weldalio.Core.RightStatus.None:
                    state = "0";
                    break;
                case Weldalio.Core.RightStatus.Forward:
                    state = "1";

                    break;
                case Weldalio.Core.RightStatus.Backward:
                    state = "2";
 
                    break;
            }

            return string.Format(value, state, opt.IsVolumeExclude ? "1" : "0");
        }

        public bool write_key_value(string key, string vlue)
        {
            var doc = get_user_config_doc();
            if (doc != null)
            {
                string xor = string.Format("/weldalio/config_flag/item[@name='{0}']", key);
                var node = doc.SelectSingleNode(xor);
                if (node != null)
                {
                    var attri = node.Attributes["value"];
                    if (attri != null)
                    {
                        attri.Value = vlue;

                        try
                        {
                            doc.Save(get_user_config_path());
                        }
                        catch(Exception ex)
                        {
                            return false;
                        }
                        
                    }
                }
            }

            return true;
        }

        public void notify_changed(object o, RightArgs right)
        {
            if(notifyrightchanged != null)
            {
                notifyrightchanged(o, right);
            }
        }
        
        public RightManager()
        {
            
        }
    }
    
}
