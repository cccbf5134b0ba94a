/*
 * Discovers the XAML resource dictionaries compiled into its own assembly, groups them by theme
 * folder into colour schemes and skeletons, and swaps them into an application's merged
 * dictionaries. Init must run first: it reads the assembly's resource table, turns each entry into
 * a pack URI, takes theme keys from the folder after "themes/", and fills the static ColorSchemes
 * and ListThemes. ApplyColorScheme and ApplySkeleton treat merged-dictionary positions 1 and 2 as
 * the colour-scheme and skeleton slots, with position 0 left for the main resources.
 * RaiseThemeColorChanged later reloads the first theme's drawings and resources into the
 * application's dictionaries and notifies listeners. The resource lookup helpers only run on the
 * thread that ran this class's static initialisation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Resources;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Collections;
using System.Collections.Concurrent;
using System.Threading;
using System.Diagnostics.Contracts;
namespace Weldalio.UI
{
    /// <summary>
    /// 主题类
    /// </summary>
    public class Theme
    {
        /// <summary>
        /// 私有构造方法，防止实例化此类
        /// </summary>
        private Theme()
        {

        }

        /// <summary>
        /// 应用主题
        /// </summary>
        /// <param name="rd">资源字典</param>
        /// <param name="name">主题名</param>
        /// <param name="theme">配色方案</param>
        /// <param name="langID">语言ID</param>
        /// <param name="fontsize">字体大小</param>
        /// <param name="strweight">字体权重</param>
        public void ApplyTo(ResourceDictionary rd, string name, ThemeColorScheme theme, string langID, string fontsize, string strweight)
        {
            rd.MergedDictionaries.Clear(); //清除资源字典, 为字典瘦身
            // ApplyColorScheme overwrites LastThemeName two lines later with the scheme's Zh_Cn
            // unique name, so after this method the stored value is the scheme's name rather than
            // the name argument.
            LastThemeName = name;
            Languages.SetLanguage(langID);
            ApplyColorScheme(rd, theme);
            // Skeleton is this instance's skeleton, built from its theme folder in Init.
            ApplySkeleton(rd, Skeleton);
            double fontSize;
            // TryParse uses the current culture; when fontsize is null or unparsable, such as
            // "abc", the font size is left unchanged.
            if (double.TryParse(fontsize, out fontSize))
            {
                Fonts.SetFontSize(fontSize);
            }
            // The string form of FontWeights.Bold is "Bold", and == is case-sensitive, so "bold",
            // null or any other text gives Normal.
            FontWeight newFontWeight = (strweight == $"{FontWeights.Bold}")
                ? FontWeights.Bold
                : FontWeights.Normal;
            Fonts.SetFontWeight(newFontWeight);
            // Runs last so the brush lookups see the colour scheme and skeleton merged in above.
            InitFactory();
        }

        /// <summary>
        /// 初始化主题类的静态属性
        /// </summary>
        public static void Init()
        {
            #region 获取资源字典
            // The URIs come back as an array, so the repeated Where filters below can enumerate
            // them many times without re-reading the resource stream.
            var uris = GetXamlUrisFromThisAssembly();
            var theme_keys = GetThemeUriDictionary(uris);

            var themes = new List<Theme>();
            ColorSchemes = new List<ThemeColorScheme>();
            foreach (var theme_key in theme_keys)
            {
                var theme = new Theme();
                // Only the Zh_Cn name is filled, with the folder key; the other languages keep
                // their default values.
                theme.Name.Zh_Cn = theme_key;
                // Each pass appends, so after the loop it holds the colour schemes of every
                // theme key.
                ColorSchemes.AddRange(uris.Where(uri => uri.AbsolutePath.Contains("themes/" + theme_key + "/colorschemes"))
                                   .Select(uri => new ThemeColorScheme(uri)));
                var skeletonUris = uris.Where(uri => uri.AbsolutePath.Contains("themes/" + theme_key + "/skeleton"));
                theme.Skeleton = new ThemeSkeleton(skeletonUris);
                themes.Add(theme);
            }
            // ListThemes is published only after every theme has been built, so readers never see
            // a partly filled list.
            ListThemes = themes;
            #endregion
        }
        /// <summary>
        /// 初始化工厂
        /// </summary>
        private void InitFactory()
        {
            // Both results are discarded; the method's only effect is whatever these two indexer
            // reads do.
            var tmp1 = SolidColorBrushes[BrushKeys.F1];
            var tmp2 = Brushes[BrushKeys.F1];
        }

        /// <summary>
        /// 获取当前主题类的静态只读属性-ColorSchemes
        /// </summary>
        public static List<ThemeColorScheme> ColorSchemes { get; private set; }

        /// <summary>
        /// 获取当前主题类的静态只读属性-ListThemes
        /// </summary>
        public static List<Theme> ListThemes { get; private set; }

        /// <summary>
        /// 获取或私有设置当前主题的属性-Skeleton
        /// </summary>
        public ThemeSkeleton Skeleton { get; private set; }

        /// <summary>
        /// 获取或设置当前主题的属性-Name
        /// </summary>
        public MuiString2 Name { get; set; } = new MuiString2();


        /// <summary>
        /// 获取或私有设置当前主题类的静态属性-LastThemeName
        /// </summary>
        public static string LastThemeName { get; private set; }

        public delegate void ThemeColorChangedEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Raised by RaiseThemeColorChanged with a null sender after the new skeleton dictionaries
        /// are in place.
        /// </summary>
        internal static event ThemeColorChangedEventHandler NewThemeColorChanged;

        /// <summary>
        /// Copy配色方案的资源字典
        /// </summary>
        /// <param name="color_scheme">配色方案</param>
        /// <returns>复制得到的资源字典</returns>
        private static ResourceDictionary GetCopyResource(ThemeColorScheme color_scheme)
        {
            // Builds a new dictionary and adds each entry of the scheme's dictionary to it by key,
            // one at a time.
            var rd = new ResourceDictionary();
            foreach (var item in color_scheme.ResourceDictionary)
            {
                if (item is DictionaryEntry)
                {
                    var cloneItem = (DictionaryEntry)item;
                    rd.Add(cloneItem.Key, cloneItem.Value);
                }
            }
            return rd;
        }

        /// <summary>
        /// 应用配色方案
        /// </summary>
        /// <param name="rd">资源字典</param>
        /// <param name="color_scheme">配色方案</param>
        public static void ApplyColorScheme(ResourceDictionary rd, ThemeColorScheme color_scheme)
        {
            // A count of exactly one appends the scheme so it lands at position 1; any other count
            // replaces whatever is already at position 1.
            if (rd.MergedDictionaries.Count == 1) //默认为只有主资源
            {
                rd.MergedDictionaries.Add(color_scheme.ResourceDictionary);
            }
            else
            {
                rd.MergedDictionaries[1] = color_scheme.ResourceDictionary; //替换
            }
            // Overwrites any name set earlier, so LastThemeName follows the most recently applied
            // scheme.
            LastThemeName = color_scheme.UniqueName.Zh_Cn;
        }

        /// <summary>
        /// 应用主题骨架
        /// </summary>
        /// <param name="rd">资源字典</param>
        /// <param name="skeleton">主题骨架</param>
        private static void ApplySkeleton(ResourceDictionary rd, ThemeSkeleton skeleton)
        {
            // With exactly the main resources and a colour scheme present the skeleton is appended
            // at position 2; otherwise position 2 is replaced.
            if (rd.MergedDictionaries.Count == 2)
            {
                rd.MergedDictionaries.Add(skeleton.ResourceDictionary);
            }
            else
            {
                rd.MergedDictionaries[2] = skeleton.ResourceDictionary; //替换
            }
        }

        // No CallSite Thread Safe Check..
        public static void RaiseThemeColorChanged(bool IsNeedReStartDataFeed = true)
        {
            // Collected once, so the widgets stopped below are the same ones restarted at the end,
            // even if windows change meanwhile.
            var activeWidgetList = WindowsControlCenter.Instance.FindAllWidgetByWindows<IActivatable>();

            // With the default true, every active widget stops its data feed before the
            // dictionaries are swapped and starts again only after listeners have been told.
            if (IsNeedReStartDataFeed)
            {
                foreach (var item in activeWidgetList)
                {
                    item.StopDataFeed();
                }
            }

            //加载新皮肤
            var mRd = Application.Current.Resources;
            // Always uses the first theme's skeleton, whatever theme was applied;
            // ReLoadDrawingSource returns drawings at position 0 and general resources at position
            // 1.
            var skeleton = Theme.ListThemes.First().Skeleton.ReLoadDrawingSource();
            // Positions 0 and 2 of the application's third merged dictionary match the drawings
            // and resources slots of the ThemeSkeleton layout, hence the 0-to-0 and 1-to-2 mapping
            // in the assignments below.
            mRd.MergedDictionaries[2].MergedDictionaries[0].Clear();
            mRd.MergedDictionaries[2].MergedDictionaries[2].Clear();
            mRd.MergedDictionaries[2].MergedDictionaries[0] = skeleton.MergedDictionaries[0];
            mRd.MergedDictionaries[2].MergedDictionaries[2] = skeleton.MergedDictionaries[1];

            // Handlers run synchronously here, before any data feed restarts.
            NewThemeColorChanged?.Invoke(null, new EventArgs());

            if (IsNeedReStartDataFeed)
            {
                foreach (var item in activeWidgetList)
                {
                    item.StartDataFeed();
                }
            }
        }

        /// <summary>
        /// 根据主题名复制出配色方案的资源字典
        /// </summary>
        /// <param name="theme">主题配色方案字符串</param>
        /// <returns>复制得到的配色方案</returns>
        public static ThemeColorScheme CloneColorScheme(string theme)
        {
            // Matches on the scheme's Zh_Cn unique name and falls back to the scheme named
            // "ThemeDark"; ColorSchemes is only filled by Init, so Init must have run first.
            var color_scheme = ColorSchemes.FirstOrDefault(cs => cs.UniqueName.Zh_Cn == theme);
            if (color_scheme == null)
            {
                color_scheme = ColorSchemes.FirstOrDefault(cs => cs.UniqueName.Zh_Cn == "ThemeDark");
            }
            return color_scheme.Clone();
        }

        /// <summary>
        /// 从统一资源标识符组中去取主题字典
        /// </summary>
        /// <param name="uris">统一资源标识符组</param>
        /// <returns>对应字典</returns>
        private static IEnumerable<string> GetThemeUriDictionary(IEnumerable<Uri> uris)
        {
            // For a URI path "/Asm;component/themes/dark/skeleton/a.xaml" the segments are "/",
            // "Asm;component/", "themes/", "dark/", …, so the key is "dark/", trimmed to "dark". A
            // URI with no "themes/" segment gives index -1 + 1 = 0, the leading "/", which the
            // Where drops. A file sitting directly under themes/ yields its file name as a key.
            return uris.Select(uri =>
                uri.Segments[Array.IndexOf(uri.Segments, "themes/") + 1])
                .Distinct()
                .Where(uri => uri != "/")
                .Select(seg => seg.Trim('/'));
        }

        /// <summary>
        /// 从Xaml路径加载资源字典
        /// </summary>
        /// <param name="xaml_path">Xaml路径</param>
        /// <returns>资源字典</returns>
        internal static ResourceDictionary LoadResourceDictionaryFromFile(string xaml_path)
        {
            // The whole file is read and parsed; a root that is not a ResourceDictionary gives
            // null through the as cast, while read or parse errors propagate.
            return XamlReader.Parse(File.ReadAllText(xaml_path)) as ResourceDictionary;
        }

        /// <summary>
        /// 从Xaml路径们加载成一个资源字典
        /// </summary>
        /// <param name="xaml_paths">Xaml路径们</param>
        /// <returns>合并的资源字典</returns>
        internal static ResourceDictionary LoadResourceDictionaryFromFiles(IEnumerable<string> xaml_paths)
        {
            var rd = new ResourceDictionary();
            // Each file is parsed as the loop reaches it, and files whose root is not a
            // ResourceDictionary are skipped.
            foreach (var loaded in xaml_paths.Select(xp => LoadResourceDictionaryFromFile(xp)))
            {
                if (loaded != null)
                {
                    rd.MergedDictionaries.Add(loaded);
                }
            }
            return rd;
        }
        /// <summary>
        /// 从统一资源标识符加载资源字典
        /// </summary>
        /// <param name="uri">统一资源标识符</param>
        /// <returns>资源字典</returns>
        public static ResourceDictionary LoadResourceDictionaryFromUri(Uri uri)
        {
            // Setting Source loads the dictionary immediately; any exception during the load is
            // turned into null, which the Uris loader skips.
            try
            {
                return new ResourceDictionary
                {
                    Source = uri
                };
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 从统一资源标识符们加载合并的资源字典
        /// </summary>
        /// <param name="uris">统一资源标识符</param>
        /// <returns>合并的资源字典</returns>
        private static ResourceDictionary LoadResourceDictionaryFromUris(IEnumerable<Uri> uris)
        {
            var rd = new ResourceDictionary();
            foreach (var uri in uris)
            {
                var loaded = LoadResourceDictionaryFromUri(uri);
                if (loaded != null)
                {
                    rd.MergedDictionaries.Add(loaded);
                }
            }
            return rd;
        }

        /// <summary>
        /// 通过反射获取当前程序集的所有Xaml路径
        /// </summary>
        /// <returns>所有Xaml路径</returns>
        private static IEnumerable<Uri> GetXamlUrisFromThisAssembly()
        {
            return GetXamlUrisFromAssembly(typeof(Theme).Assembly);
        }
        /// <summary>
        /// 通过反射从制定程序集中获取Xaml的Uri
        /// </summary>
        /// <param name="assembly">程序集</param>
        /// <returns>所有Xaml路径</returns>
        private static IEnumerable<Uri> GetXamlUrisFromAssembly(Assembly assembly)
        {
            var assembly_name = assembly.GetName().Name;
            // The stream holds the compiled resource table named after the assembly, for example
            // "Asm.g.resources".
            var stream = assembly.GetManifestResourceStream(assembly_name + ".g.resources");
            IEnumerable<Uri> uris = null;
            using (var reader = new ResourceReader(stream))
            {
                uris = reader.Cast<System.Collections.DictionaryEntry>().Select(de => new Uri("pack://application:,,,/" + assembly_name + ";component/" + Path.ChangeExtension(de.Key as string, "xaml"))).ToArray();
            }
            return uris;
        }

        /// <summary>
        /// 找到指定资源字典的资源字典
        /// </summary>
        /// <param name="SourceKey">源键值</param>
        /// <param name="rd">被检索的资源字典</param>
        /// <returns>资源字典</returns>
        internal static ResourceDictionary FindResourceDictionary(string SourceKey, ResourceDictionary rd)
        {
            // Only merged dictionaries are tested, so rd's own entries never make rd the result;
            // null comes back when no merged dictionary reports the key.
            var resource = rd.MergedDictionaries.Where(dict => dict.Contains(SourceKey));
            ResourceDictionary result = resource.FirstOrDefault();
            if (result != null && result.MergedDictionaries.Count > 0)
            {
                // The search follows the first matching dictionary down while it has merged
                // children. If none of those children contain the key, the matching parent is
                // returned.
                result = FindResourceDictionary(SourceKey, result) ?? result;
            }

            return result;
        }

        /// <summary>
        /// 从资源字典中加载不同语言的名称
        /// </summary>
        /// <param name="rd">资源字典</param>
        /// <returns>加载得到的名称</returns>
        internal static MuiString2 LoadNamesFromResourceDictioanry(ResourceDictionary rd)
        {
            // Each value goes through as string, so a value of another type gives null for that
            // language.
            return new MuiString2
            {
                En_Us = rd["Name.En_Us"] as string,
                Zh_Cn = rd["Name.Zh_Cn"] as string,
                Zh_Tw = rd["Name.Zh_Tw"] as string,
                Ja_Jp = rd["Name.Ja_Jp"] as string,
            };
        }


        /// <summary>
        /// 获取当前主题类的静态属性-Brushes
        /// </summary>
        public static SourceBrush Brushes => SourceBrush.Current;


        /// <summary>
        /// 获取当前主题类的静态属性-SolidColorBrushes
        /// </summary>
        public static SourceSolidColorBrush SolidColorBrushes => SourceSolidColorBrush.Current;


        /// <summary>
        /// 获取当前主题类的静态属性-Pens
        /// </summary>
        public static SourcePen Pens => SourcePen.Current;


        /// <summary>
        /// 获取当前主题类的静态属性-Fonts
        /// </summary>
        public static SourceFont Fonts => SourceFont.Current;


        /// <summary>
        /// 获取当前主题类的静态属性-Strings
        /// </summary>
        public static SourceString Strings => SourceString.Current;


        /// <summary>
        /// 获取当前主题类的静态属性-Doubles
        /// </summary>
        public static SourceDouble Doubles => SourceDouble.Current;


        /// <summary>
        /// 获取当前主题类的静态属性-Drawings
        /// </summary>
        public static SourceDrawing Drawings => SourceDrawing.Current;


        /// <summary>
        /// 获取当前主题类的静态属性-Storyboards
        /// </summary>
        public static SourceStoryboard Storyboards => SourceStoryboard.Current;


        /// <summary>
        /// 获取当前主题类的静态属性-Languages
        /// </summary>
        public static Language Languages => Language.Current;


        /// <summary>
        /// 获取当前主题类的静态属性-Pathes
        /// </summary>
        public static SourcePath Pathes => SourcePath.Current;

        /// <summary>
        /// 制作主题所要求的数据表列样式的复制
        /// </summary>
        /// <returns>样式实例</returns>
        public static Style MakeCellStyleCopy()
        {
            VerifyAccess();
            // The copy is based on whatever implicit DataGridCell style the application resolves;
            // if none is found, BasedOn is null and the copy starts empty.
            return new Style(typeof(DataGridCell), Application.Current.TryFindResource(typeof(DataGridCell)) as Style);
        }

        /// <summary>
        /// 根据资源键将其转换成具体类型的泛型方法
        /// </summary>
        /// <typeparam name="ActualType">转换的目标类型</typeparam>
        /// <param name="resource_key">资源键</param>
        /// <returns>资源本身（转换成具体类型）</returns>
        internal static ActualType ResourceAs<ActualType>(string resource_key) where ActualType : class
        {
            VerifyAccess();
            var result = Application.Current.TryFindResource(resource_key) as ActualType;
            // A missing or mistyped string resource comes back as an empty string, while every
            // other reference type comes back as null.
            if (result == null && typeof(ActualType) == typeof(string))
            {
                return string.Empty as ActualType;
            }
            else
            {
                return result;
            }
        }

        /// <summary>
        /// 通过资源键转换得到DrawingImage对象实例
        /// </summary>
        /// <param name="drawing_group_key">绘制图像资源键</param>
        /// <returns>DrawingImage对象实例</returns>
        public static DrawingImage MakeDrawingImageFromDrawing(string drawing_group_key)
        {
            // When the key is missing or not a DrawingGroup, the image is created with a null
            // Drawing.
            return new DrawingImage
            {
                Drawing = ResourceAs<DrawingGroup>(drawing_group_key)
            };
        }

        /// <summary>
        /// 根据资源键将其转换成具体类型的泛型方法
        /// </summary>
        /// <typeparam name="ActualType">转换的目标类型</typeparam>
        /// <param name="resource_key">资源键</param>
        /// <returns>资源本身（转换成具体类型）</returns>
        internal static ActualType ResourceAsBaseType<ActualType>(string resource_key) where ActualType : struct
        {
            VerifyAccess();
            // A missing key makes TryFindResource return null, and unboxing null into a struct
            // throws NullReferenceException; a value of another type throws InvalidCastException.
            return (ActualType)Application.Current.TryFindResource(resource_key);
        }

        /// <summary>
        /// 私有静态字段-owner
        /// </summary>
        static Thread owner = Thread.CurrentThread;

        /// <summary>
        /// 验证当前访问的线程是否根当前静态线程对象一致，若不一致，则抛出错误
        /// </summary>
        private static void VerifyAccess()
        {
            // owner is the thread that ran Theme's static field initialisation, so calls from any
            // other thread throw here before touching Application resources.
            if (Thread.CurrentThread != owner)
            {
                throw new InvalidOperationException("FindResource can be accessed only from the thread that owns it.");
            }
        }

        /// <summary>
        /// 主题骨架类
        /// </summary>
        public class ThemeSkeleton
        {
            /// <summary>
            /// 构造方法（无返回值）
            /// </summary>
            /// <param name="xaml_paths">路径集合</param>
            internal ThemeSkeleton(IEnumerable<string> xaml_paths)
            {
                // This path-based constructor leaves Uris unset, so a skeleton built this way has
                // no URIs for ReLoadDrawingSource.
                ResourceDictionary = LoadResourceDictionaryFromFiles(xaml_paths);
            }

            /// <summary>
            /// 构造方法（无返回值）
            /// </summary>
            /// <param name="uris">统一资源标识符集合</param>
            internal ThemeSkeleton(IEnumerable<Uri> uris)
            {
                // The URIs are kept so that ReLoadDrawingSource can later rebuild the drawings and
                // resources dictionaries from the same sources.
                Uris = uris.ToArray();
                // Each folder is matched by substring on the path, so a URI whose path contains
                // more than one of these folder names is loaded into each matching group.
                var drawingsResources = LoadResourceDictionaryFromUris(uris.Where(uri => uri.AbsolutePath.Contains("/drawings/")));
                var fontsResources = LoadResourceDictionaryFromUris(uris.Where(uri => uri.AbsolutePath.Contains("/fonts/")));
                var resources = LoadResourceDictionaryFromUris(uris.Where(uri => uri.AbsolutePath.Contains("/resources/")));
                var stylesResources = LoadResourceDictionaryFromUris(uris.Where(uri => uri.AbsolutePath.Contains("/styles/")));
                var stylesexResources = LoadResourceDictionaryFromUris(uris.Where(uri => uri.AbsolutePath.Contains("/stylesex/")));
                var controlExResources = LoadResourceDictionaryFromUris(uris.Where(uri => uri.AbsolutePath.Contains("/controls/")));
                // The order fixes the positions: drawings 0, fonts 1, resources 2, styles 3,
                // stylesex 4, controls 5. ReLoadDrawingSource and RaiseThemeColorChanged rely on
                // positions 0 and 2, and in WPF lookup later merged dictionaries win on duplicate
                // keys.
                ResourceDictionary =
                new ResourceDictionary()
                {
                    MergedDictionaries = { drawingsResources,
                                           fontsResources,
                                           resources,
                                           stylesResources,
                                           stylesexResources,
                                           controlExResources}
                };
            }

            /// <summary>
            /// Loads fresh drawings and resources dictionaries from the stored URIs, puts them into
            /// positions 0 and 2 of this skeleton's dictionary, and also returns them together at
            /// positions 0 and 1 of a new dictionary.
            /// </summary>
            public ResourceDictionary ReLoadDrawingSource()
            {
                var drawingsResources = LoadResourceDictionaryFromUris(Uris.Where(uri => uri.AbsolutePath.Contains("/drawings/")));
                var resources = LoadResourceDictionaryFromUris(Uris.Where(uri => uri.AbsolutePath.Contains("/resources/")));

                ResourceDictionary.MergedDictionaries[0] = drawingsResources;
                ResourceDictionary.MergedDictionaries[2] = resources;
                return new ResourceDictionary()
                {
                    MergedDictionaries = { drawingsResources, resources}
                };
            }

            /// <summary>
            /// Holds every URI passed to the URI-based constructor, copied into an array so the
            /// filters in ReLoadDrawingSource can run again later.
            /// </summary>
            internal Uri[] Uris { get; private set; }

            /// <summary>
            /// 获取骨架资源字典实例
            /// </summary>
            public ResourceDictionary ResourceDictionary { get; private set; }
        }
    }
}
