/*
 * Builds the application's theme resources and switches them at run time through one lazily
 * created Theme instance. Init scans this assembly's compiled resources for XAML pack URIs. Those
 * under themes/colorschemes become ThemeColorScheme entries, and the rest, together with the
 * program's own drawing and style paths, go into a ThemeSkeleton. ApplyTo relies on Init having
 * run, because it writes the colour scheme and skeleton into fixed positions of a
 * ResourceDictionary's merged list, and it skips a missing skeleton. RaiseThemeColorChanged
 * reloads the skeleton's drawing and resource parts in place, then raises the colour event.
 * Resource lookups read Application.Current, either on the thread that first used Theme or
 * marshalled to its dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Weldalio.UI
{
    public partial class Theme
    {
        #region Initialize Configration

        /// <summary>
        /// Created on first GetInstance call and never replaced afterwards.
        /// </summary>
        private static Theme _current;
        private static readonly object _lockObj = new();

        private Theme(){ }

        public void ApplyTo(
            ResourceDictionary rd, 
            string name,
            ThemeColorScheme theme,
            string langID,
            string fontsize,
            string strweight
        )
        {
            // The merged list is emptied first because the steps below place dictionaries by
            // position: the colour scheme at index 1 and the skeleton at index 2. Each step relies
            // on the entries before it already being in the list, so this order must be kept.
            rd.MergedDictionaries.Clear();
            Languages.SetLanguage(langID);
            ApplyColorScheme(rd, theme);
            ApplySkeleton(rd, Skeleton);

            // A font size that does not parse, such as null or "abc", leaves the current size
            // unchanged.
            if (double.TryParse(fontsize, out double size))
            {
                Fonts.SetFontSize(size);
            }
            // Compares against the text form of FontWeights.Bold. "Bold" selects bold; any other
            // text, including null, selects the normal weight.
            FontWeight weight = (strweight == string.Format("{0}", FontWeights.Bold)) ? FontWeights.Bold : FontWeights.Normal;
            Fonts.SetFontWeight(weight);
            // Runs after the scheme and skeleton are merged, so the brush, pen and drawing sources
            // initialise against the newly applied resources.
            InitFactory();
        }

        public void Init(string[] appDrawingPaths, string[] appLangPaths, string[] appDefaultStylePaths)
        {
            var uris = GetXamlUrisFromThisAssembly();
            // Replaces the whole list on each call, so schemes added earlier through
            // AddThemeColorScheme are dropped.
            ColorSchemes = uris.Where(uri => uri.AbsolutePath.Contains("themes/colorschemes")).Select(uri => new ThemeColorScheme(uri)).ToList();

            // Matches every URI whose path contains "themes", which includes the colour schemes.
            // The skeleton constructor sorts these further by path segment.
            var libUris = uris.Where(uri => uri.AbsolutePath.Contains("themes"));
            // A null path array gives an empty list, so the skeleton can always enumerate the
            // application URIs.
            var appDrawings = appDrawingPaths?.Select(path => new Uri(path)).ToList() ?? new List<Uri>();
            var appDefaultStyles = appDefaultStylePaths?.Select(path => new Uri(path)).ToList() ?? new List<Uri>();

            Skeleton = new ThemeSkeleton(libUris, appDrawings, appDefaultStyles);

            LanguageControler.Current.AddLanguePath(appLangPaths);
        }

        /// <summary>
        /// Init of the single instance, for programs whose language tables are added elsewhere.
        /// </summary>
        public static void Init(string[] appDrawingPaths, string[] appDefaultStylePaths)
        {
            // Passes null for the language paths, so no program language tables are registered
            // here.
            GetInstance().Init(appDrawingPaths, null, appDefaultStylePaths);
        }

        /// <summary>
        /// The single instance, through which programs apply a theme.
        /// </summary>
        public static Theme ThemeManager => GetInstance();

        private void InitFactory()
        {
            Brushes.Init();
            Pens.Init();
            Drawings.Init();
        }

        /// <summary>
        /// Double-checked locking: the outer test avoids taking the lock once the instance exists,
        /// and the inner test stops two threads that both saw null from creating two instances.
        /// </summary>
        public static Theme GetInstance()
        {
            if (_current == null)
            {
                lock(_lockObj)
                {
                    if (_current == null)
                        _current = new Theme();
                }
            }

            return _current;
        }

        /// <summary>
        /// Filled by Init. AddThemeColorScheme keeps scheme names unique within the list.
        /// </summary>
        public static List<ThemeColorScheme> ColorSchemes { get; private set; } = new List<ThemeColorScheme>();

        /// <summary>
        /// The themes this assembly holds: the one skeleton under Themes, whose colour schemes are
        /// ColorSchemes.
        /// </summary>
        public static IEnumerable<Theme> GetThemesFromThisAssembly() => new[] { GetInstance() };

        /// <summary>
        /// The theme's name: its folder, as themes kept in folders of their own were named.
        /// </summary>
        public MuiString2 Name { get; } = new MuiString2 { Zh_Cn = "Themes" };

        /// <summary>
        /// The colour scheme a selector chose for this theme.
        /// </summary>
        public ThemeColorScheme CurrentColorScheme { get; set; }

        public ThemeSkeleton Skeleton { get; private set; }

        /// <summary>
        /// Written both by SetTheme and by ApplyColorScheme, so it holds whichever of the two ran
        /// last.
        /// </summary>
        public static string LastThemeName { get; private set; }

        /// <summary>
        /// Names the theme (a start's skin argument) without loading it; LastThemeName reads it.
        /// </summary>
        public static void SetTheme(string themename)
        {
            LastThemeName = themename;
        }

        #endregion Initialize Configration

        #region ThemeColorScheme

        /// <summary>
        /// Only the four built-in names listed below count; null or empty gives false. SetColorMode
        /// only acts on schemes with these names.
        /// </summary>
        public static bool IsSystemTheme(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            return (name == "ThemeClassic"
                || name == "ThemeLight"
                || name == "ThemeDark"
                || name == "ThemeDarkBlue");
        }

        public delegate void ThemeColorChangedEventHandler(object sender, EventArgs e);

        internal static event ThemeColorChangedEventHandler NewThemeColorChanged;

        /// <summary>
        /// The colour change as the older callers listen for it (sender: <see cref="current"/>).
        /// </summary>
        public static event ThemeColorChangedEventHandler ThemeColorChanged
        {
            // Both event names share one invocation list, so handlers added through either are
            // called by the one Invoke in RaiseThemeColorChanged.
            add => NewThemeColorChanged += value;
            remove => NewThemeColorChanged -= value;
        }

        /// <summary>
        /// The single instance, the source that theme listeners register on.
        /// </summary>
        public static Theme current => GetInstance();

        public static string CurrentLanguageID => Languages.CurrentLanguageID;

        /// <summary>
        /// With exactly one merged dictionary, the scheme is appended and becomes index 1.
        /// Otherwise it replaces index 1, so that entry must already exist.
        /// </summary>
        public static void ApplyColorScheme(ResourceDictionary rd, ThemeColorScheme color_scheme)
        {
            if (rd.MergedDictionaries.Count == 1)
            {
                rd.MergedDictionaries.Add(color_scheme.ResourceDictionary);
            }
            else
            {
                rd.MergedDictionaries[1] = color_scheme.ResourceDictionary;
            }

            // Records the scheme's name as the current theme name, overriding any name set through
            // SetTheme.
            LastThemeName = color_scheme.UniqueName;
        }

        /// <summary>
        /// Returns without change when Init has not built a skeleton. Otherwise it appends at a
        /// count of exactly two and replaces index 2 at any other count.
        /// </summary>
        private static void ApplySkeleton(ResourceDictionary rd, ThemeSkeleton skeleton)
        {
            if (skeleton == null)
            {
                return;
            }

            if (rd.MergedDictionaries.Count == 2)
            {
                rd.MergedDictionaries.Add(skeleton.ResourceDictionary);
            }
            else
            {
                rd.MergedDictionaries[2] = skeleton.ResourceDictionary;
            }
        }

        public static void RaiseThemeColorChanged(bool IsNeedReStartDataFeed = true)
        {
            // The widget list is taken once, so the same widgets that were stopped are restarted,
            // even if windows change in between.
            var widgets = WindowsControlCenter.Instance.FindAllWidgetByWindows<IActivatable>();
            if (IsNeedReStartDataFeed)
            {
                foreach (var item in widgets)
                {
                    item.StopDataFeed();
                }
            }

            var rd = Application.Current.Resources;
            var theme = Theme.GetInstance().Skeleton;
            if (theme != null)
            {
                // Loads the drawing and resource XAML again and also swaps them into the
                // skeleton's own dictionary at positions 0 and 2.
                var new_drawingRD = theme.ReLoadDrawingSource();
                // Index 2 of the application's merged list is where ApplySkeleton puts the
                // skeleton. Inside it, index 0 holds the drawings and index 2 the resources,
                // following the skeleton constructor's order. Those two are replaced by entries 0
                // and 1 of the reloaded pair.
                rd.MergedDictionaries[2].MergedDictionaries[0].Clear();
                rd.MergedDictionaries[2].MergedDictionaries[2].Clear();
                rd.MergedDictionaries[2].MergedDictionaries[0] = new_drawingRD.MergedDictionaries[0];
                rd.MergedDictionaries[2].MergedDictionaries[2] = new_drawingRD.MergedDictionaries[1];
            }

            // Raised only after the reload, so handlers such as SourceDrawing's cache reset see
            // the new drawings. Data feeds restart only after every handler has returned.
            NewThemeColorChanged?.Invoke(GetInstance(), new EventArgs());

            if (IsNeedReStartDataFeed)
            {
                foreach (var item in widgets)
                {
                    item.StartDataFeed();
                }
            }
        }

        /// <summary>
        /// An unknown name falls back to "ThemeDarkBlue". For example, "Custom1" with no match
        /// clones the dark blue scheme. If neither name exists, the result is null.
        /// </summary>
        public static ThemeColorScheme CloneColorScheme(string themeUniqueName)
        {
            var scheme = ColorSchemes.FirstOrDefault(cs => cs.UniqueName == themeUniqueName);

            if (scheme == null)
                scheme = ColorSchemes.FirstOrDefault(cs => cs.UniqueName == "ThemeDarkBlue");

            return scheme?.Clone();
        }

        public static void AddThemeColorScheme(ThemeColorScheme scheme)
        {
            // A scheme with an existing UniqueName replaces that entry at its position; a new name
            // is appended.
            var index = ColorSchemes.FindIndex(them => (them.UniqueName == scheme.UniqueName));

            if (index < 0)
                ColorSchemes.Add(scheme);
            else
                ColorSchemes[index] = scheme;
        }

        /// <summary>
        /// Queued at Background priority and returns at once, so the scheme is not yet applied when
        /// this method returns. The colour mode is written into the scheme's dictionary before it
        /// is merged into the application resources.
        /// </summary>
        public static void UpdateTheme(ThemeColorScheme scheme, string themeMode, bool isNeedRaiseThemeColorChanged = true)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                scheme.SetColorMode(themeMode);

                ApplyColorScheme(Application.Current.Resources, scheme);

                if (isNeedRaiseThemeColorChanged)
                    RaiseThemeColorChanged(true);
            }), DispatcherPriority.Background);
        }

        #endregion ThemeColorScheme

        #region LoadDefaultResourceDictionaryMessage

        /// <summary>
        /// A URI that fails to load gives an empty dictionary instead of an exception, so one bad
        /// path does not stop the other dictionaries from loading.
        /// </summary>
        public static ResourceDictionary LoadResourceDictionaryFromUri(Uri uri)
        {
            try
            {
                return new ResourceDictionary
                {
                    Source = uri
                };
            }
            catch { return new ResourceDictionary(); };
        }

        /// <summary>
        /// Dictionaries are merged in the order of the URIs. WPF searches merged dictionaries from
        /// the last to the first, so on a duplicate key the later URI's entry wins.
        /// </summary>
        private static ResourceDictionary LoadResourceDictionaryFromUris(IEnumerable<Uri> uris)
        {
            ResourceDictionary rd = new ResourceDictionary();

            if (uris == null) return rd;

            foreach (var uri in uris)
            {
                rd.MergedDictionaries.Add(LoadResourceDictionaryFromUri(uri));
            }

            return rd;
        }

        public class ThemeSkeleton
        {
            internal ThemeSkeleton(IEnumerable<Uri> uris, IEnumerable<Uri> appDrawings, IEnumerable<Uri> appDefaultStyles)
            {
                // Copied to an array so that the URI sequence is enumerated once here, and so that
                // ReLoadDrawingSource can filter the same set again later.
                LibUris = uris.ToArray();
                AppDrawingUris = appDrawings;

                ResourceDictionary rd_defaultstyle = LoadResourceDictionaryFromUris(appDefaultStyles);

                // These segments are lower-case because the keys in the compiled resource table
                // are lower-case paths.
                var library_drawing_uris = uris.Where(uri => uri.AbsolutePath.Contains("/drawings/")).ToList();
                ResourceDictionary rd_drawing = Theme.LoadResourceDictionaryFromUris(appDrawings.Concat(library_drawing_uris));
                ResourceDictionary rd_font = Theme.LoadResourceDictionaryFromUris(
                    uris.Where(uri => uri.AbsolutePath.Contains("/fonts/")).ToList());
                ResourceDictionary rd_resource = Theme.LoadResourceDictionaryFromUris(
                    uris.Where(uri => uri.AbsolutePath.Contains("/resources/")).ToList());
                // Among the style files, only those whose full URI ends in "style.xaml" are
                // loaded.
                ResourceDictionary rd_s = Theme.LoadResourceDictionaryFromUris(
                    uris.Where(uri => uri.AbsolutePath.Contains("/themes/styles") 
                                       && uri.ToString().EndsWith("style.xaml")).ToList());

                // The order is fixed: drawings, fonts, resources, styles, default styles.
                // ReLoadDrawingSource and RaiseThemeColorChanged address positions 0 and 2.
                // Placing the program's default styles last lets their keys take precedence over
                // the library styles.
                ResourceDictionary = new ResourceDictionary()
                {
                    MergedDictionaries = { rd_drawing, rd_font, rd_resource, rd_s, rd_defaultstyle}
                };
            }

            internal Uri[] LibUris { get; private set; }

            internal IEnumerable<Uri> AppDrawingUris { get; private set; }

            public ResourceDictionary ResourceDictionary { get; private set; }

            /// <summary>
            /// The returned pair holds the same two dictionaries just placed at positions 0 and 2,
            /// with drawings first and resources second.
            /// </summary>
            public ResourceDictionary ReLoadDrawingSource()
            {
                ResourceDictionary rd_drawing = Theme.LoadResourceDictionaryFromUris(
                    LibUris.Where(uri => uri.AbsolutePath.Contains("/drawings/")).Concat(AppDrawingUris));
                ResourceDictionary rd_resource = Theme.LoadResourceDictionaryFromUris(
                    LibUris.Where(uri => uri.AbsolutePath.Contains("/resources/")));
                
                ResourceDictionary.MergedDictionaries[0] = rd_drawing;
                ResourceDictionary.MergedDictionaries[2] = rd_resource;

                return new ResourceDictionary()
                {
                    MergedDictionaries = { rd_drawing, rd_resource }
                };
            }
        }

        /// <summary>
        /// Captured when the Theme type is initialised, so the owner is whichever thread first used
        /// Theme.
        /// </summary>
        private static Thread owner = Thread.CurrentThread;

        internal static ResourceDictionary FindResourceDictionary(string SourceKey, ResourceDictionary rd)
        {
            // Returns the first merged dictionary whose lookup finds the key, then descends while
            // it has children; when none of the children holds the key, the matching dictionary
            // itself is returned. The result is the dictionary where new entries next to that key
            // can be written.
            ResourceDictionary ret = rd.MergedDictionaries.Where(
                dict => dict.Contains(SourceKey)).FirstOrDefault();

            // When no merged dictionary holds the key, ret is null and the lifted comparison is
            // false, so null is returned.
            if (ret?.MergedDictionaries.Count > 0)
            {
                ret = FindResourceDictionary(SourceKey, ret) ?? ret;
            }

            return ret;
        }

        internal static string LoadNamesFromResourceDictioanry(ResourceDictionary rd)
        {
            // Reads the "ThemeName" entry; a missing entry or a value that is not a string gives
            // null.
            return rd["ThemeName"] as string;
        }

        private static IEnumerable<Uri> GetXamlUrisFromThisAssembly()
        {
            return GetXamlUrisFromAssembly(Assembly.GetExecutingAssembly());
        }

        private static IEnumerable<Uri> GetXamlUrisFromAssembly(Assembly assembly)
        {
            var assembly_name = assembly.GetName().Name;
            using (var stream = assembly.GetManifestResourceStream(assembly_name + ".g.resources"))
            {
                IEnumerable<Uri> uris = new List<Uri>();

                if (stream != null)
                {
                    using (var rr = new ResourceReader(stream))
                    {
                        // Materialised with ToArray while the reader is still open, because the
                        // reader and stream are disposed when the using blocks end.
                        uris = rr
                            .Cast<System.Collections.DictionaryEntry>()
                            .Select(de => new Uri(@"pack://application:,,,/" + assembly_name + ";component/" + Path.ChangeExtension(de.Key as string, "xaml")))
                            .ToArray();
                    }
                }

                return uris;
            }
        }

        #endregion LoadDefaultResourceDictionaryMessage

        #region Resources

        /// <summary>
        /// These properties all forward to a single Current instance, so every caller shares the
        /// same source objects.
        /// </summary>
        public static SourceBrush Brushes => SourceBrush.Current;

        public static SourceSolidColorBrush SolidColorBrushes => SourceSolidColorBrush.Current;

        public static SourcePen Pens => SourcePen.Current;

        public static SourceFont Fonts => SourceFont.Current;

        public static SourceString Strings => SourceString.Current;

        public static SourceDouble Doubles => SourceDouble.Current;

        public static SourceDrawing Drawings => SourceDrawing.Current;

        /// <summary>The drawing images by key: <see cref="Drawings"/> under the name the newer callers use.</summary>
        public static SourceDrawing DrawingImages => SourceDrawing.Current;

        public static SourceStoryboard Storyboards => SourceStoryboard.Current;

        public static LanguageControler Languages => LanguageControler.Current;

        public static string GetCurrentLanguageText(string text, bool IsMustSimplifed = true, bool isNeedConvert = true) => Languages.GetCurrentLanguageText(text, IsMustSimplifed, isNeedConvert);

        public static SourcePath Pathes => SourcePath.Current;

        #endregion

        /// <summary>
        /// Builds a new style based on the implicit DataGridCell style found in the application
        /// resources; when none is found, BasedOn is null. Runs on the owner thread only.
        /// </summary>
        public static Style MakeCellStyleCopy()
        {
            VerifyAccess();
            return new Style(typeof(DataGridCell), (Application.Current.TryFindResource(typeof(DataGridCell)) as Style));
        }

        /// <summary>
        /// On the owner thread the resource is read directly. On any other thread,
        /// Dispatcher.Invoke blocks until the UI thread has read it. A missing key or a value of
        /// another type gives null, except that a string lookup gives the empty string instead.
        /// </summary>
        public static ActualType ResourceAs<ActualType>(string resource_key) where ActualType : class
        {
            ActualType ret = default(ActualType);

            if (Thread.CurrentThread == owner)
            {
                ret = (Application.Current.TryFindResource(resource_key) as ActualType);
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                    {
                        ret = (Application.Current.TryFindResource(resource_key) as ActualType);
                    }
                );
            }

            return (ret == null && (typeof(ActualType) == typeof(string))) ? (ActualType)((object)string.Empty)
                : ret;
        }

        public static string GetTempBrushKeyFromColorStr(string colorStr)
        {
            // The key is built from the colour text, so "#FF0000" gives "TempBrushKey.#FF0000" and
            // the same text always reuses one entry.
            string brushKey = "TempBrushKey." + colorStr;
            var b = ResourceAs<SolidColorBrush>(brushKey);
            if (b == null)
            {
                // Text that is not a valid colour throws from the converter here.
                var brush = (Brush)new BrushConverter().ConvertFromString(colorStr);
                // The new brush is written into the dictionary that holds "Brush.F1", so later
                // ResourceAs lookups find it. When no dictionary holds that key, nothing is
                // stored, but the key is still returned.
                var brushResource = FindResourceDictionary("Brush.F1", Application.Current.Resources);
                if (brushResource != null)
                {
                    brushResource[brushKey] = brush;
                }
            }

            return brushKey;
        }

        /// <summary>
        /// Unlike the SourceDrawing indexer, this method neither caches nor checks its input: a
        /// missing key gives an image with a null Drawing.
        /// </summary>
        public static DrawingImage MakeDrawingImageFromDrawing(string drawing_group_key)
        {
            return new DrawingImage()
            {
                Drawing = ResourceAs<DrawingGroup>(drawing_group_key)
            };
        }

        #region The SDK's older Theme API (Weldalio.Sdk.Theme), which its callers still name

        /// <summary>
        /// Read once, when the type is initialised.
        /// </summary>
        public static readonly string BiggerFontKey = FontKeys.Bigger;

        /// <summary>
        /// Reads only the given dictionary and its merged dictionaries. A freezable result is
        /// frozen in place, so the stored object can no longer be changed after the first read.
        /// </summary>
        public static ActualType SpecifiedResourceAs<ActualType>(ResourceDictionary rd, string resource_key) where ActualType : class
        {
            ActualType resource = rd[resource_key] as ActualType;
            if (resource is Freezable freezable && freezable.CanFreeze)
            {
                freezable.Freeze();
            }
            return resource;
        }

        /// <summary>
        /// Works from any thread through ResourceAs and returns null for a missing key.
        /// </summary>
        public static Brush ResourceBrush(string resource_key)
        {
            return ResourceAs<Brush>(resource_key);
        }

        /// <summary>
        /// Unboxing throws on a missing key or a value that is not a Color.
        /// </summary>
        public static Color ResourceColor(string resource_key)
        {
            return ResourceAsBaseType<Color>(resource_key);
        }

        public static SolidColorBrush ResourceSolidColorBrush(string resource_key)
        {
            return ResourceAs<SolidColorBrush>(resource_key);
        }

        /// <summary>
        /// Runs on the owner thread only and throws when the key is missing or its value is not a
        /// double.
        /// </summary>
        public static double ResourceLength(string resource_key)
        {
            return ResourceAsBaseType<double>(resource_key);
        }

        /// <summary>
        /// Goes through ResourceAs, so it works from any thread. SmallestFontSize and GetFontSize
        /// below go through ResourceAsBaseType, which requires the owner thread.
        /// </summary>
        public static FontFamily DefaultFontFamily => ResourceAs<FontFamily>(FontKeys.Family);

        public static double SmallestFontSize => ResourceAsBaseType<double>(FontKeys.Smallest);

        public static double GetFontSize(string fontkey)
        {
            return ResourceAsBaseType<double>(fontkey);
        }

        /// <summary>
        /// A path filled with the icon brush; with IsHoverColorChange it turns to the extra
        /// highlight brush while the mouse is over it.
        /// </summary>
        public static System.Windows.Shapes.Path MakePath(string geometry_key, bool IsHoverColorChange = true)
        {
            var path = MakePath(geometry_key, "Brush.Icon");
            if (IsHoverColorChange)
            {
                // Resource references are used instead of brush values, so the fill follows later
                // theme changes while it is hovered or idle.
                path.MouseEnter += (sender, e) => path.SetResourceReference(System.Windows.Shapes.Shape.FillProperty, "Brush.ExtraHighLight");
                path.MouseLeave += (sender, e) => path.SetResourceReference(System.Windows.Shapes.Shape.FillProperty, "Brush.Icon");
            }
            return path;
        }

        public static System.Windows.Shapes.Path MakePath(string geometry_key, string brushKey)
        {
            // Stretch.Fill scales the geometry to the path's own size.
            var path = new System.Windows.Shapes.Path() { Stretch = Stretch.Fill };
            path.SetResourceReference(System.Windows.Shapes.Path.DataProperty, geometry_key);
            path.SetResourceReference(System.Windows.Shapes.Shape.FillProperty, brushKey);
            return path;
        }

        /// <summary>
        /// A label that swaps between two icons on each left click; Tag holds whichever icon is
        /// not showing.
        /// </summary>
        public static Label MakeBoolStatusLabel(string drawing_group_key_1, string drawing_group_key_2)
        {
            var image_1 = new Controls.WeldalioIcon(drawing_group_key_1) { Height = 14, Width = 15, Name = "RightPanel" };
            var image_2 = new Controls.WeldalioIcon(drawing_group_key_2) { Height = 15, Width = 14, Name = "LeftPanel" };
            var label = new Label()
            {
                Background = System.Windows.Media.Brushes.Transparent,
                Padding = new Thickness(3),
                Focusable = false,
                Content = image_1,
                Tag = image_2,
                Height = 22,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            label.MouseLeftButtonDown += (sender, e) =>
            {
                // Each click swaps Content and Tag. Two clicks bring back the first icon.
                var showing = label.Content;
                label.Content = label.Tag;
                label.Tag = showing;
            };
            return label;
        }

        #endregion

        /// <summary>
        /// The result is unboxed from object. A missing key gives null, which throws
        /// NullReferenceException. Unboxing also needs the exact type, so a key holding the int 12
        /// read as double throws InvalidCastException.
        /// </summary>
        internal static ActualType ResourceAsBaseType<ActualType>(string resource_key) where ActualType : struct
        {
            VerifyAccess();
            return (ActualType)Application.Current.TryFindResource(resource_key);
        }

        private static void VerifyAccess()
        {
            // Any thread other than the one captured in owner is rejected, even when it could
            // reach the dispatcher.
            if (Thread.CurrentThread != owner)
                throw new InvalidOperationException("FindResource can be accessed only from the thread that owns it.");
        }
    }

    public class ThemeColorScheme
    {
        #region Public Properties

        public string UniqueName { get; set; }

        public string DisplayName { get; set; }

        public bool IsSystemTheme => Theme.IsSystemTheme(UniqueName);

        public ResourceDictionary ResourceDictionary { get; private set; }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// UniqueName comes from the dictionary's "ThemeName" entry. DisplayName is not set here.
        /// </summary>
        internal ThemeColorScheme(Uri uri)
        {
            ColorUri = uri;
            ResourceDictionary = Theme.LoadResourceDictionaryFromUri(uri);
            UniqueName = Theme.LoadNamesFromResourceDictioanry(ResourceDictionary);
        }

        internal ThemeColorScheme()
        {
        }

        #endregion Constructors

        #region CreateColorScheme

        internal Uri ColorUri { get; private set; }

        /// <summary>
        /// The copy gets its own dictionaries, but values other than nested dictionaries are shared
        /// with the original. The Modify methods replace entries rather than changing the shared
        /// brushes, so a clone's edits leave the original scheme unchanged.
        /// </summary>
        internal ThemeColorScheme Clone()
        {
            return new ThemeColorScheme
            {
                ColorUri = ColorUri,
                UniqueName = UniqueName,
                DisplayName = DisplayName,
                ResourceDictionary = CopyResourceDictionary(ResourceDictionary)
            };
        }

        /// <summary>
        /// Copies the colour of the brush under Targetbrushkey into a new brush under brushkey.
        /// When the target is missing or is not a SolidColorBrush, nothing changes.
        /// </summary>
        public void ModifyBrush(string brushkey, string Targetbrushkey)
        {
            if (ResourceDictionary == null)
                return;
            SolidColorBrush targetBrush = ResourceDictionary[Targetbrushkey] as SolidColorBrush;
            if (targetBrush != null)
                ResourceDictionary[brushkey] = new SolidColorBrush(targetBrush.Color);
        }

        public void ModifyBrush(string brushkey, SolidColorBrush TargetBrush)
        {
            if (string.IsNullOrEmpty(brushkey) || TargetBrush == null || ResourceDictionary == null)
                return;
            ResourceDictionary[brushkey] = TargetBrush;
            // Looks for the matching colour key: "Brush.Icon" maps to "Color.Icon". That colour is
            // only updated when the key already exists.
            string colorkey = brushkey.Replace("Brush.", "Color.");
            if (ResourceDictionary.Contains(colorkey))
                ResourceDictionary[colorkey] = TargetBrush.Color;
        }

        public void ModifyColor(string ColorKey, Color TargetColor)
        {
            this.ResourceDictionary[ColorKey] = TargetColor;
        }

        /// <summary>
        /// Returns null for a missing key, for a value that is not a SolidColorBrush, and for a
        /// lookup that throws.
        /// </summary>
        public SolidColorBrush GetSolidColorBrush(string brushkey)
        {
            if (string.IsNullOrEmpty(brushkey) || ResourceDictionary == null)
                return null;

            try
            {
                SolidColorBrush brush = ResourceDictionary[brushkey] as SolidColorBrush;
                return brush == null ? null : brush;
            }
            catch
            {
                return null;
            }
        }

        public void SetColorMode(string mode)
        {
            // Only the four built-in schemes are changed; any other scheme returns without change.
            if (!Theme.IsSystemTheme(UniqueName) || ResourceDictionary == null)
                return;

            // Default mapping: each rise or fall role points at a palette brush whose colour is
            // copied below.
            Dictionary<string, string> changedDic = new Dictionary<string, string>()
            {
                {"Brush.DataRise", "Brush.Red6"},
                {"Brush.DataFall", "Brush.Green6"},
                {"Brush.CandleRise", "Brush.Red6"},
                {"Brush.CandleFall", "Brush.Cyan5"}
            };

            if (UniqueName == "ThemeLight")
                changedDic["Brush.CandleFall"] = "Brush.Green5";

            // Cutting the final digit gives the prefixes "Brush.Red" and "Brush.Green", to which
            // the loops add 1 to 10.
            string redBrushTempName = "Brush.Red1".Substring(0, "Brush.Red1".Length - 1);
            string greenBrushTempName = "Brush.Green1".Substring(0, "Brush.Green1".Length - 1);

            if (mode == "ColorHelpMode")
            {
                changedDic["Brush.CandleFall"] = "Brush.Green5";
                // Rewrites Brush.Red1 to Brush.Red10 and Brush.Green1 to Brush.Green10 from the
                // help colours. This runs before the role loop, so the roles copy the new colours.
                // A missing Color entry makes the cast throw.
                for (int i = 1; i <= 10; i++)
                {
                    ResourceDictionary[$"{redBrushTempName}{i}"] = new SolidColorBrush((Color)ResourceDictionary[$"Color.HelpRed{i}"]);
                    ResourceDictionary[$"{greenBrushTempName}{i}"] = new SolidColorBrush((Color)ResourceDictionary[$"Color.HelpGreen{i}"]);
                }
            }
            else if (mode == "ColorGreenRiseRedFallMode")
            {
                changedDic["Brush.CandleFall"] = "Brush.Green5";
                // Swaps the palettes: Brush.RedN takes Color.GreenN. DataRise, which maps to
                // Brush.Red6, therefore shows Color.Green6.
                for (int i = 1; i <= 10; i++)
                {
                    ResourceDictionary[$"{redBrushTempName}{i}"] = new SolidColorBrush((Color)ResourceDictionary[$"Color.Green{i}"]);
                    ResourceDictionary[$"{greenBrushTempName}{i}"] = new SolidColorBrush((Color)ResourceDictionary[$"Color.Red{i}"]);
                }
            }
            else if (mode == "ColorRedRiseGreenFallMode")
            {
                // With no role mapping, the rise and fall brushes keep whatever the dictionary
                // already holds. A mode string not named here keeps the default mapping and leaves
                // the palette unchanged.
                changedDic.Clear();
            }

            foreach (var item in changedDic)
            {
                if (ResourceDictionary[item.Value] is SolidColorBrush brush)
                {
                    // Each role gets its own frozen copy, so later rewrites of the palette brush
                    // do not change it.
                    SolidColorBrush frozenBrush = new SolidColorBrush(brush.Color);
                    frozenBrush.Freeze();
                    ResourceDictionary[item.Key] = frozenBrush;
                }
            }
        }

        #endregion CreateColorScheme

        #region Copy Resource
        /// <summary>
        /// The copy is built from entries and merged dictionaries only and is never given a Source,
        /// so it is not reloaded from a URI and edits to it stay in memory. A null source gives an
        /// empty dictionary.
        /// </summary>
        public ResourceDictionary CopyResourceDictionary(ResourceDictionary source)
        {
            if (source == null)
                return new ResourceDictionary();

            ResourceDictionary newRD = new ResourceDictionary();

            // 复制当前级别的所有资源
            foreach (var key in source.Keys)
            {
                var value = source[key];
                newRD[key] = DeepCopyValue(value);
            }

            // 递归复制所有合并的字典
            if (source.MergedDictionaries != null)
            {
                foreach (var mergedDict in source.MergedDictionaries)
                {
                    newRD.MergedDictionaries.Add(CopyResourceDictionary(mergedDict));
                }
            }
            return newRD;
        }

        /// <summary>
        /// Only nested ResourceDictionary values are copied; every other value is returned as the
        /// same reference.
        /// </summary>
        private object DeepCopyValue(object value)
        {
            // 如果是ResourceDictionary，递归复制
            if (value is ResourceDictionary rd)
            {
                return CopyResourceDictionary(rd);
            }
            return value;
        }
        #endregion


    }
}
