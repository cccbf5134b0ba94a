/*
 * Holds the application-wide WPF resource setup: it builds the merged dictionary set, swaps the
 * color profile, language and drawing dictionaries by position, writes font sizes into the color
 * slot, and offers lookup helpers and small UI factories that read from the same resources. Color
 * profiles are found among the assembly's compiled resources, loaded once and keyed by their
 * "Theme.Name" entry. The chosen theme name is kept in a static field, read lazily from an XML
 * file beside the assembly and written back when the color changes, while the language ID is saved
 * through UserConfig. ReloadAll has to run before ChangeLanguage, SetThemeColor or
 * ReplaceThemeColorResource, because those methods index into the merged dictionary list it
 * creates.
 */
namespace Weldalio.Sdk
{
    using Weldalio.Sdk.Controls;
    using Weldalio.Sdk.Internals;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Resources;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Xml;
    using Path = System.Windows.Shapes.Path;

    public class Theme
    {
        public static event ThemeColorChangedEventHandler ThemeColorChanged;
        public static event LanguageChangedEventHandler LanguageChanged;
        public static event FontSizeChangedEventHandler FontSizeChanged;
        /// <summary>
        /// profile is the caller's record of the theme it last applied. Hidden modules do nothing,
        /// so one that becomes visible again after a theme change still sees a mismatch and
        /// refreshes then. An empty record is only filled in, without a refresh. A record that
        /// differs from LastThemeName triggers HandleThemeColorChanged and is then updated.
        /// </summary>
        public static void DoHandleThemeChanged(IThemeColorChangedInterface module, ref string profile, bool is_visible)
        {
            if (!is_visible)
            {
                return;
            }

            if (string.IsNullOrEmpty(profile))
            {
                profile = Theme.LastThemeName;
            }
            else if (profile != Theme.LastThemeName)
            {
                module.HandleThemeColorChanged();
                profile = Theme.LastThemeName;
            }
        }

        /// <summary>
        /// ChangeLanguage does not raise this event; subscribers hear of a new language only
        /// through this method.
        /// </summary>
        public static void RaiseLanguageChanged(string lang_id)
        {
            if (Theme.LanguageChanged != null)
            {
                Theme.LanguageChanged(lang_id);
            }
        }

        /// <summary>
        /// The cache is keyed by Uri equality and lives on the shared instance, so repeated calls
        /// with an equal URI return the same ResourceDictionary object rather than loading it
        /// again.
        /// </summary>
        public static ResourceDictionary LoadResourceDictionaryFromUri(Uri uri)
        {
            if (Theme.current.ResourceCache.ContainsKey(uri))
            {
                return Theme.current.ResourceCache[uri];
            }
            ResourceDictionary dictionary = new ResourceDictionary
            {
                Source = uri
            };
            Theme.current.ResourceCache[uri] = dictionary;
            return dictionary;
        }

        /// <summary>
        /// Returns null when the file is missing or when the XAML fails to parse; parse errors are
        /// shown in a message box, not thrown. DTD processing is prohibited on the reader.
        /// </summary>
        private static ResourceDictionary LoadResourceDictionaryFromFile(string FilePath)
        {
            ResourceDictionary dictionary = null;
            if (File.Exists(FilePath))
            {
                try
                {
                    dictionary = System.Windows.Markup.XamlReader.Load(new XmlTextReader(FilePath) { DtdProcessing = DtdProcessing.Prohibit }) as ResourceDictionary;
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message);
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Backing store for LoadResourceDictionaryFromUri, which reaches it through the static
        /// current instance.
        /// </summary>
        public Dictionary<Uri, ResourceDictionary> ResourceCache = new Dictionary<Uri, ResourceDictionary>();
        /// <summary>
        /// Language ID used until ReloadAll or ChangeLanguage assigns one.
        /// </summary>
        public static string _CurrentLanguageID = "zh_cn";
        public static Theme current = new Theme();
        /// <summary>
        /// Null until ColorsDictionary first builds it; from then on it is reused for the rest of
        /// the process.
        /// </summary>
        private static Dictionary<string, ResourceDictionary> _ColorsDictionary;
        /// <summary>
        /// Empty means "not yet known"; LastThemeName then reads it from the configuration file.
        /// </summary>
        private static string _LastThemeName = string.Empty;
        public static readonly string BiggerFontKey = FontKeys.Bigger;
        /// <summary>
        /// The ID is stored first, which may persist it, and then the language slot is replaced
        /// with a freshly built dictionary. For example "zh_tw" loads
        /// Localizations/Common_lang_zh_tw.xaml.
        /// </summary>
        public static void ChangeLanguage(string lang_id)
        {
            CurrentLanguageID = lang_id;
            Application.Current.Resources.MergedDictionaries[(int)ResourceDictionaryIndex.LanguageDictionary] = CreateLanguageResourceDictionary(lang_id);
        }
        public static ResourceDictionary CreateLanguageResourceDictionary(string lang_id)
        {
            return new ResourceDictionary
            {
                Source = new Uri($"pack://Application:,,,/Weldalio.Sdk;component/Localizations/Common_lang_{lang_id}.xaml")
            };
        }

        public static string CurrentLanguageID
        {
            get => _CurrentLanguageID;
            // The ID is saved to UserConfig only when it changes and is "zh_cn" or "zh_tw"; any
            // other value, e.g. "en", is still assigned to the field but not saved.
            private set
            {
                if (_CurrentLanguageID != value)
                    if(value== "zh_cn" || value== "zh_tw")
                    UserConfig.Current.write_key_value("language", value);
            

            _CurrentLanguageID = value;
            }
        }

    

        /// <summary>
        /// Replaces Application.Current.Resources wholesale with the color, brush, language,
        /// drawing, style and drawing-constant dictionaries.
        /// </summary>
        public static void ReloadAll()
        {
            // Resolving the color profile reads the saved theme name and, when that name is empty,
            // falls back to the fixed default profile.
            ResourceDictionary theme_color_dict_rd = Theme.LastThemeColor;

            string lang_id = UserConfig.Current.get_key_value("language");
            if (!string.IsNullOrEmpty(lang_id))
                CurrentLanguageID = lang_id;


            ResourceDictionary theme_brushs_rd = new ResourceDictionary()
            {
                Source = new Uri("pack://Application:,,,/Weldalio.Sdk;component/Themes/ThemeBrushes.xaml"),
            };


            // Empty placeholder for the language slot; ChangeLanguage at the end of this method
            // replaces it with the real language dictionary.
            ResourceDictionary common_lang_rd = new ResourceDictionary();


            ResourceDictionary theme_drawings_rd = new ResourceDictionary()
            {
                Source = new Uri("pack://Application:,,,/Weldalio.Sdk;component/Themes/ThemeDrawings.xaml"),
            };

            ResourceDictionary theme_drawing_cons_rd = new ResourceDictionary()
            {
                Source = new Uri("pack://Application:,,,/Weldalio.Sdk;component/Themes/ThemeDrawingsConst.xaml"),
            };


            ResourceDictionary theme_styles = new ResourceDictionary()
            {
                Source = new Uri("pack://Application:,,,/Weldalio.Sdk;component/Themes/ThemeStyles.xaml"),
            };

            ResourceDictionary theme_module_styles = new ResourceDictionary()
            {
                Source = new Uri("pack://Application:,,,/Weldalio.Sdk;component/Themes/ThemeModuleStyles.xaml"),
            };

            // Other methods replace entries by position through ResourceDictionaryIndex, so this
            // order is what those positions address; reordering the list makes them overwrite the
            // wrong dictionary. The final empty dictionary fills one more slot.
            Application.Current.Resources = new ResourceDictionary()
            {
                MergedDictionaries =
                {
                    theme_color_dict_rd,
                    theme_brushs_rd,
                    common_lang_rd,
                    theme_drawings_rd,
                    theme_styles,
                    theme_module_styles,
                    theme_drawing_cons_rd,
                    new ResourceDictionary(),
                },
            };
            ChangeLanguage(CurrentLanguageID);
        }

        /// <summary>
        /// Subscribers are notified before the resources change. With n = 12 the five keys get 10,
        /// 11, 12, 13 and 14.
        /// </summary>
        public static void SetBaseFontSize(double n)
        {
            if (FontSizeChanged != null)
            {
                FontSizeChanged(n, new EventArgs());
            }

            ReplaceThemeColorResource(FontKeys.Smallest, n - 2);
            ReplaceThemeColorResource(FontKeys.Smaller, n - 1);
            ReplaceThemeColorResource(FontKeys.Normal, n);
            ReplaceThemeColorResource(FontKeys.Bigger, n + 1);
            ReplaceThemeColorResource(FontKeys.Biggest, n + 2);
        }

        /// <summary>
        /// The value is written into whichever dictionary currently sits in the color slot. After
        /// ReloadAll or SetThemeColor that is an instance held by ColorsDictionary, so the value
        /// stays in that cached profile.
        /// </summary>
        public static void ReplaceThemeColorResource(string resource_key, object resource_value)
        {
            Application.Current.Resources.MergedDictionaries[(int)ResourceDictionaryIndex.ThemeColorDictionary][resource_key] = resource_value;
        }

        /// <summary>
        /// An unknown profile name makes the dictionary indexer throw, and the catch falls back to
        /// LastThemeColor. theme_name is then read again from whichever dictionary was chosen, so
        /// it always matches what is installed.
        /// </summary>
        public static void SetThemeColor(string color_profile_name)
        {
            string theme_name = "";

            ResourceDictionary rd;
            try
            {
                rd = ColorsDictionary[color_profile_name];
                theme_name = rd["Theme.Name"] as string;
            }
            catch
            {
                rd = Theme.LastThemeColor;
            }


            Application.Current.Resources.MergedDictionaries[(int)ResourceDictionaryIndex.ThemeColorDictionary] = rd;



            theme_name = rd["Theme.Name"] as string;

            // Fresh drawing and drawing-constant dictionaries are built and installed after the
            // new color dictionary is in place, instead of keeping the ones already in their
            // slots.
            ResourceDictionary theme_drawings_rd = new ResourceDictionary()
            {
                Source = new Uri("pack://Application:,,,/Weldalio.Sdk;component/Themes/ThemeDrawings.xaml"),
            };

            Application.Current.Resources.MergedDictionaries[(int)ResourceDictionaryIndex.ThemeDrawingDictionary] = theme_drawings_rd;

            ResourceDictionary theme_drawing_cons_rd = new ResourceDictionary()
            {
                Source = new Uri("pack://Application:,,,/Weldalio.Sdk;component/Themes/ThemeDrawingsConst.xaml"),
            };

            Application.Current.Resources.MergedDictionaries[(int)ResourceDictionaryIndex.ThemeDrawingConstDictionary] = theme_drawing_cons_rd;


            if (Theme.ThemeColorChanged != null)
            {
                // Raised with a null sender after all three slots have been replaced.
                Theme.ThemeColorChanged(null, new EventArgs());
            }

            XmlDocument xdoc = new XmlDocument();
            xdoc.XmlResolver = null;
            // A file that cannot be loaded, or that lacks the /weldalio/theme node or its
            // "current" attribute, sends control to the catch. There the file is deleted and a
            // minimal weldalio/theme document holding only the new name is built.
            try
            {
                xdoc.Load(Theme.ConfigurationPath);
                XmlNode node = xdoc.SelectSingleNode("/weldalio/theme");
                node.Attributes["current"].Value = theme_name;
                _LastThemeName = theme_name;
            }
            catch
            {
                try { File.Delete(Theme.ConfigurationPath); }
                catch { }
                xdoc.RemoveAll();

                XmlElement weldalio = xdoc.CreateElement("weldalio");
                xdoc.AppendChild(weldalio);
                XmlElement theme = xdoc.CreateElement("theme");
                weldalio.AppendChild(theme);
                XmlAttribute attribute = xdoc.CreateAttribute("current");
                theme.Attributes.Append(attribute);
                attribute.Value = theme_name;
                _LastThemeName = theme_name;
            }
            // Save failures, such as a missing users\config folder, are ignored; the in-memory
            // name has already been updated either way.
            try
            {
                xdoc.Save(Theme.ConfigurationPath);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only the cached name changes: no resources are swapped and nothing is written to the
        /// configuration file.
        /// </summary>
        public static void SetTheme(string themename)
        {
            _LastThemeName = themename;
        }

        /// <summary>
        /// Returns null when the entry is not an ActualType. A freezable result is frozen in place,
        /// so the object stored in rd becomes read-only for every later user.
        /// </summary>
        public static ActualType SpecifiedResourceAs<ActualType>(ResourceDictionary rd, string resource_key) where ActualType : class
        {
            ActualType resource = rd[resource_key] as ActualType;
            Freezable res_freeze = resource as Freezable;
            if ((res_freeze != null) && res_freeze.CanFreeze)
            {
                (resource as Freezable).Freeze();
            }

            return resource;
        }

        /// <summary>
        /// FindResource throws when the key is not found, so a null here means the entry exists but
        /// is not an ActualType. Only for string is that null turned into an empty string.
        /// </summary>
        public static ActualType ResourceAs<ActualType>(string resource_key) where ActualType : class
        {
            ActualType resource = Application.Current.FindResource(resource_key) as ActualType;
            if ((resource == null) && (typeof(ActualType) == typeof(string)))
            {
                return (string.Empty as ActualType);
            }
            return resource;
        }

        /// <summary>
        /// The unboxing cast needs the exact type: an int stored under the key makes the cast to
        /// double throw, and so does a missing key.
        /// </summary>
        public static ActualType ResourceAsBaseType<ActualType>(string resource_key) where ActualType : struct
        {
            return (ActualType)Application.Current.FindResource(resource_key);
        }

        /// <summary>
        /// Turns every lookup failure, including a missing key, into null.
        /// </summary>
        public static Brush ResourceBrush(string resource_key)
        {
            try
            {

                return Theme.ResourceAs<Brush>(resource_key);
            }
            catch
            {
                return null;
            }

        }

        /// <summary>
        /// Missing keys and non-string entries both give an empty string.
        /// </summary>
        public static string ResourceString(string resource_key)
        {
            try
            {
                return Theme.ResourceAs<string>(resource_key);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Unlike ResourceBrush, this throws for a missing key or for a value that is not a Color.
        /// </summary>
        public static Color ResourceColor(string resource_key)
        {
            return (Color)Application.Current.FindResource(resource_key);
        }

        public static SolidColorBrush ResourceSolidColorBrush(string resource_key)
        {
            return Theme.ResourceAs<SolidColorBrush>(resource_key);
        }

        public static double ResourceLength(string resource_key)
        {
            return Theme.ResourceAsBaseType<double>(resource_key);
        }

        /// <summary>
        /// The new style is based on the current implicit DataGridCell style, so setters added to
        /// the copy leave the shared style untouched.
        /// </summary>
        public static Style MakeCellStyleCopy()
        {
            return new Style(typeof(DataGridCell), Application.Current.FindResource(typeof(DataGridCell)) as Style);
        }

        /// <summary>
        /// Both the geometry and the fill are dynamic resource references, so an icon made here
        /// follows later theme swaps. Hovering only switches which brush key the fill points to.
        /// </summary>
        public static Path MakePath(string geometry_key, bool IsHoverColorChange = true)
        {
            Path path = new Path()
            {
                Stretch = Stretch.Fill
            };
            path.SetResourceReference(Path.DataProperty, geometry_key);
            path.SetResourceReference(Path.FillProperty, "Brush.Icon");
            if (IsHoverColorChange)
            {
                path.MouseEnter += new MouseEventHandler(delegate (object sender, MouseEventArgs e)
                {
                    path.SetResourceReference(Path.FillProperty, "Brush.ExtraHighLight");
                });
                path.MouseLeave += new MouseEventHandler(delegate (object sender, MouseEventArgs e)
                {
                    path.SetResourceReference(Path.FillProperty, "Brush.Icon");
                });
            }
            return path;
        }

        /// <summary>
        /// Same dynamic binding as above, with a caller-chosen brush and no hover behavior.
        /// </summary>
        public static Path MakePath(string geometry_key, string brushKey)
        {
            Path path = new Path()
            {
                Stretch = Stretch.Fill
            };
            path.SetResourceReference(Path.DataProperty, geometry_key);
            path.SetResourceReference(Path.FillProperty, brushKey);
            return path;
        }

        /// <summary>
        /// Throws when the key is missing; a resource that is not a DrawingGroup leaves Drawing
        /// null.
        /// </summary>
        public static DrawingImage MakeDrawingImageFromDrawing(string drawing_group_key)
        {
            DrawingImage image = new DrawingImage();
            image.Drawing = (System.Windows.Media.Drawing)Theme.ResourceAs<DrawingGroup>(drawing_group_key);
            return image;
        }

        /// <summary>
        /// The label shows one icon and keeps the other in Tag. Each left click swaps the two, so
        /// Content and Tag always hold one icon each.
        /// </summary>
        public static Label MakeBoolStatusLabel(string drawing_group_key_1, string drawing_group_key_2)
        {
            WeldalioIcon image_1 = new WeldalioIcon(drawing_group_key_1)
            {
                Height = 14,
                Width = 15,
                Name = "RightPanel",
            };

            WeldalioIcon image_2 = new WeldalioIcon(drawing_group_key_2)
            {
                Height = 15,
                Width = 14,
                Name = "LeftPanel",
            };

            Label label = new Label()
            {
                Background = Brushes.Transparent,
                Padding = new Thickness(3),
                Focusable = false,

                Content = image_1,
                Tag = image_2,
                Height = 22,
                VerticalContentAlignment = VerticalAlignment.Center
            };

            label.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
            {
                if (label.Content == image_1)
                {
                    label.Content = image_2;
                    label.Tag = image_1;
                }
                else
                {
                    label.Content = image_1;
                    label.Tag = image_2;
                }
            };

            return label;
        }

        /// <summary>
        /// On first access this enumerates the assembly's compiled WPF resources and loads every
        /// entry whose key contains "colors" but not "battlefield". The key's extension is changed
        /// to .xaml to form the pack URI, so "x/colors/a.baml" loads "x/colors/a.xaml".
        /// </summary>
        public static Dictionary<string, ResourceDictionary> ColorsDictionary
        {
            get
            {
                if (_ColorsDictionary != null)
                {
                    return _ColorsDictionary;
                }

                var assembly = Assembly.GetExecutingAssembly();
                var resourceName = assembly.GetName().Name + ".g.resources";
                var resourceStream = assembly.GetManifestResourceStream(resourceName);
                using (var reader = new ResourceReader(resourceStream))
                {
                    var colordicts = new Dictionary<string, ResourceDictionary>();
                    foreach (System.Collections.DictionaryEntry entry in reader)
                    {
                        string file_uri_key = (string)entry.Key;
                        if (file_uri_key.Contains("colors") && !file_uri_key.Contains("battlefield"))
                        {

                            string file_uri = System.IO.Path.ChangeExtension(file_uri_key, "xaml");
                            ResourceDictionary dict = LoadResourceDictionaryFromUri(new Uri("pack://application:,,,/Weldalio.Sdk;component/" + file_uri));

                            // Profiles are keyed by their own "Theme.Name" entry. A duplicate name
                            // makes Add throw and a missing one gives a null key, which also
                            // throws. Either way the field stays null, so the next access scans
                            // everything again.
                            string color_name = dict["Theme.Name"] as string;
                            colordicts.Add(color_name, dict);
                        }
                    }

                    _ColorsDictionary = colordicts;
                    return _ColorsDictionary;
                }
            }
        }

        /// <summary>
        /// Reads the file only while the cached name is empty. A stored name is accepted only if it
        /// is a known profile; a missing file, an unknown name or any read error yields an empty
        /// string and leaves the cache empty.
        /// </summary>
        public static string LastThemeName
        {
            get
            {
                try
                {
                    if (_LastThemeName.Length == 0)
                    {
                        if (!File.Exists(ConfigurationPath))
                            return _LastThemeName;

                        XmlDocument xdoc = new XmlDocument();
                        xdoc.XmlResolver = null;
                        xdoc.Load(ConfigurationPath);
                        XmlNode node = xdoc.SelectSingleNode("/weldalio/theme");
                        string name = node.Attributes["current"].Value;
                        if (ColorsDictionary.ContainsKey(name))
                        {
                            _LastThemeName = name;
                            return name;
                        }

                        return string.Empty;
                    }

                    return _LastThemeName;

                }
                catch
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// An empty LastThemeName selects the fixed default profile. Either lookup throws if that
        /// key is not among the loaded profiles.
        /// </summary>
        public static ResourceDictionary LastThemeColor
        {
            get
            {
                if (string.IsNullOrEmpty(LastThemeName))
                {
                    return Theme.ColorsDictionary["远航深灰"];
                }
                return Theme.ColorsDictionary[Theme.LastThemeName];
            }
        }

        /// <summary>
        /// Resolved relative to the directory of the executing assembly, not the working directory.
        /// </summary>
        public static string ConfigurationPath
        {
            get
            {
                return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), @"users\config\theme_config.xaml");
            }
        }

        public static FontFamily DefaultFontFamily
        {
            get
            {
                return Theme.ResourceAs<FontFamily>("FontFamily.Default");
            }
        }

        /// <summary>
        /// Throws like ResourceAsBaseType when the font key is missing or does not hold a double.
        /// </summary>
        public static double SmallestFontSize
        {
            get
            {
                return Theme.ResourceAsBaseType<double>(FontKeys.Smallest);
            }
        }

        public static double GetFontSize(string fontkey)
        {
            return Theme.ResourceAsBaseType<double>(fontkey);
        }

        /// <summary>
        /// Signatures for the three static events; theme changes are raised with a null sender.
        /// </summary>
        public delegate void FontSizeChangedEventHandler(double fontsize, EventArgs e);
        public delegate void LanguageChangedEventHandler(string lang_id);
        public delegate void ThemeColorChangedEventHandler(object sender, EventArgs e);
    }
}
