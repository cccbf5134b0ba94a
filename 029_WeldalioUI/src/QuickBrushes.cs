/*
 * Exposes static Brush properties that XAML can bind to. Each getter passes a key to
 * Theme.ResourceBrush on every read, and nothing is cached here. Some keys come from BrushKeys
 * constants and others are literal resource names. A renamed resource therefore needs its literal
 * here updated by hand, since only the BrushKeys entries change in one place.
 */
using System.Windows.Media;

namespace Weldalio.UI
{
    /// <summary>
    /// 用于快速生成画刷。<para> 
    /// 消除了画刷引用名称的硬编码耦合，提高了可维护性（maintain-ability）
    /// </summary>
    public sealed class QuickBrushes
    {
        // Brushes public static property available for XAML binding are placed here.

        public static Brush DataRise => Theme.ResourceBrush(BrushKeys.DataRise);

        public static Brush DataFall => Theme.ResourceBrush(BrushKeys.DataFall);

        /// <summary>
        /// The property name starts with Data, but the key used is BrushKeys.CandleFall.
        /// </summary>
        public static Brush DataCandleFall => Theme.ResourceBrush(BrushKeys.CandleFall);

        /// <summary>
        /// The name suggests a fixed white, but the value is whatever the TextHighlight resource
        /// holds in the current resources.
        /// </summary>
        public static Brush DataWhite => Theme.ResourceBrush(BrushKeys.TextHighlight);

        public static Brush DataMacro => Theme.ResourceBrush(BrushKeys.DataMacro);

        public static Brush DataSecurityName => Theme.ResourceBrush(BrushKeys.SecurityName);

        /// <summary>
        /// This literal key has no BrushKeys counterpart here, so it must match the resource
        /// dictionary's key exactly.
        /// </summary>
        public static Brush LabelForeground => Theme.ResourceBrush("Label.Static.Foreground");

        public static Brush ModuleBorder => Theme.ResourceBrush(BrushKeys.Border);

        public static Brush ModuleBackground => Theme.ResourceBrush(BrushKeys.Module);

        public static Brush Transparent => Theme.ResourceBrush(BrushKeys.Transparent);

        public static Brush OpacityControl => Theme.ResourceBrush(BrushKeys.OpacityControl);

        public static Brush ModuleForeground => Theme.ResourceBrush(BrushKeys.Text);

        public static Brush DataAxisLabel => Theme.ResourceBrush("Data.axis_label");
        
        public static Brush StaticText => Theme.ResourceBrush("PalleteBrush.Foreground.Static");

        public static Brush BorderGridLine => Theme.ResourceBrush("PalleteBrush.Border.Widget");

        public static Brush GridLine => Theme.ResourceBrush("PalleteBrush.Background.F2");
        
        public static Brush HighLight => Theme.ResourceBrush(BrushKeys.HighLight);

        /// <summary>
        /// This uses the literal "PalleteBrush.Rise" key, not BrushKeys.DataRise, so it can differ
        /// from DataRise if the two resources differ.
        /// </summary>
        public static Brush DateRed => Theme.ResourceBrush("PalleteBrush.Rise");

        public static Brush DateRedHalf => Theme.ResourceBrush("Brush.HalfRed");

        public static Brush AccentStatic => Theme.ResourceBrush("PalleteBrush.Accent.Static");

        public static Brush AccentBorder => Theme.ResourceBrush("PalleteBrush.Accent.Border");
    }
    
}
