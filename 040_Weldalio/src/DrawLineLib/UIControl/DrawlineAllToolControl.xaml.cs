/*
 * Builds the tool panel's grouped categories: each key list becomes ShapeType items with localized
 * names and geometry keys, and the resulting model becomes the DataContext. A language change
 * rebuilds the model, and badge visibility is re-read from the saved profile whenever the control
 * becomes visible. Clicking an item clears its badge for good, raises BorderMouseUp with the
 * item's key and logs a usage action; a separate handler opens the custom tool window.
 */
using ToolSet = Weldalio.Measurablity.ToolSet;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.DrawLineLib.Graphics;
using Weldalio.DrawLineLib.Interfaces;
using Weldalio.Util;
using Weldalio.Measurablity;
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.DrawLineLib.ConfigModels;
using Weldalio.UI;

namespace Weldalio.DrawLineLib.UIControl
{
    /// <summary>
    /// DrawlineAllToolControl.xaml 的交互逻辑
    /// </summary>
    public partial class DrawlineAllToolControl : UserControl
    {
        /// <summary>
        /// Each key is looked up in DrawlineConfigSetting.AllZiZhuDic and AllNameGeometryDic, so a
        /// key missing from either throws while the model is built; items are added in list order.
        /// </summary>
        private readonly List<string> _lineShapesKeys = new List<string> { "straightline", "halfline", "xianduan", "arrow", "shuiping", "chuizhi", "pingxing", "channel", "pathline", "graffiti", "regressionline" };
        private readonly List<string> _shapesKeys = new List<string> { "rectangel", "circle", "truecircle", "resistancearchline", "triangle" };
        private readonly List<string> _timeShapeKeys = new List<string> { "period", "fib_period", "golden_line", "jiang_en", "3lang", "5lang", "8lang", "amplitudeRuler", "timeRuler", "waveRuler", "speed", "targetmeasureline", "newboxline", "percentageline", "flagchannelline" };
        private readonly List<string> _andrewPitchforkKeys = new List<string> { "andrewpichforkline", "fenceline" };
        private List<string> _annotationKeys = new List<string> { "texticon", "callout", "arrowmarkup", "arrowmarkdown", "arrowmark" };

        /// <summary>
        /// Holds only the items whose badge was shown when created, so the visibility handler
        /// refreshes just those.
        /// </summary>
        private readonly List<ShapeType> _visibleShapes = new List<ShapeType>();

        /// <summary>
        /// Raised with the clicked item's key.
        /// </summary>
        public event Action<string> BorderMouseUp;
        public DrawlineAllToolControl()
        {
            // Registering the style under the ScrollViewer type makes it the implicit style for
            // every ScrollViewer inside this control.
            var style = Application.Current.Resources["DiyScrollViewer"] as Style;
            Resources.Add(typeof(ScrollViewer), style);

            // The model is built before InitializeComponent, so DataContext is already set when
            // the XAML content is created.
            InitialMode();
            InitializeComponent();
            LanguageWeakEventManager.AddLanguageChangedHandler(LanguageChanged);
            IsVisibleChanged += DrawlineAllToolControl_IsVisibleChanged;
        }

        private void DrawlineAllToolControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs only when the control becomes visible; a badge stays on for any saved value
            // other than "false".
            if ((bool)e.NewValue && DataContext is DrawlineAllToolControlModel)
            {
                _visibleShapes.ForEach(shape => shape.IsNewTagVisible = 
                    DrawlineConfigSetting.GetInitProfile($"{shape.Key}BubbleVisible") != "false");
            }
        }

        private void LanguageChanged(object sender, ThemeLanguageEventArgs e)
        {
            InitialMode();
        }

        private void InitialMode()
        {
            var model = new DrawlineAllToolControlModel();
            model.LineTypes = CreateShapes(_lineShapesKeys);
            model.ShapeTypes = CreateShapes(_shapesKeys);
            model.TimeSpaceTypes = CreateShapes(_timeShapeKeys);
            model.AnnotationTypes = CreateShapes(_annotationKeys);
            model.AndrewPitchforkTypes = CreateShapes(_andrewPitchforkKeys);
            DataContext = model;
        }

        /// <summary>
        /// The Theme.Strings lookups happen here, which is why a language change has to rebuild
        /// every collection.
        /// </summary>
        private ObservableCollection<ShapeType> CreateShapes(List<string> keys)
        {
            var result = new ObservableCollection<ShapeType>();
            foreach (var key in keys)
            {
                var item = new ShapeType
                {
                    Key = key,
                    Name = Theme.Strings[DrawlineConfigSetting.AllZiZhuDic[key]],
                    ShapeGeometryKey = DrawlineConfigSetting.AllNameGeometryDic[key]
                };

                // Badges and the left indent apply only in the Weldalio app style.
                if (DrawLineControler.Current.Theme.AppStyle is AppStyleFlg.Weldalio)
                {
                    // Only keys listed in NewLineKeys can show a badge, and its initial state
                    // comes from the saved profile.
                    if (DrawlineConfigSetting.NewLineKeys.Contains(key))
                    {
                        var show = DrawlineConfigSetting.GetInitProfile(key + "BubbleVisible") != "false";
                        item.IsNewTagVisible = show;
                        if (show)
                            _visibleShapes.Add(item);
                    }

                    item.TypeMargin = new Thickness(16, 0, 0, 0);
                }

                result.Add(item);
            }
            return result;
        }

        private void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Clicking a badged item hides the badge and saves "false", so later builds and
            // visibility checks read it back as hidden.
            if ((sender as Border)?.DataContext is ShapeType item)
            {
                if (item.IsNewTagVisible)
                {
                    item.IsNewTagVisible = false;
                    DrawlineConfigSetting.SaveInitProfile(
                        $"{item.Key}BubbleVisible", "false");
                }
                BorderMouseUp?.Invoke(item.Key);
                // Logs the selection under a fixed path with the item's localized name appended;
                // nothing is logged when BratenorControl is null.
                ToolSet.Current.BratenorControl?.AddAction(25203, BratenorInputDevice.Mouse, BratenorUserInput.Single, BratenorBuryingType.BI, "个股", "图表", "画线工具栏", "更多画线." + item.Name);
            }
        }

        private void CustomBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ToolSet.Current.BratenorControl?.AddAction(25203, BratenorInputDevice.Mouse, BratenorUserInput.Single, BratenorBuryingType.BI, "个股", "图表", "画线工具栏", "更多画线.自定义设置");
            // The custom settings window opens as a dialog after the click is logged.
            var window = new DrawlineCustomToolWindow();
            window.ShowDialogWindow();
        }
    }
}
