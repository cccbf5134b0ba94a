/*
 * Static shortcuts to theme brushes. The class has no fields, and each getter calls
 * Theme.ResourceBrush on every read with either a BrushKeys constant or a literal key string, so a
 * stored result keeps whatever that one lookup returned.
 */
using Weldalio.UI;
namespace Weldalio.Sdk
{
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Sealed and holding only static properties, so nothing needs an instance.
    /// </summary>
    public sealed class QuickBrushes
    {
        public static Brush DataAxisLabel
        {
            get
            {
                // A literal key must match the resource key character for character, since it does
                // not go through BrushKeys.
                return Theme.ResourceBrush("Data.axis_label");
            }
        }

        public static Brush DataCandleFall
        {
            get
            {
                return Theme.ResourceBrush(BrushKeys.CandleFall);
            }
        }

        public static Brush DataFall
        {
            get
            {
                return Theme.ResourceBrush(BrushKeys.DataFall);
            }
        }

        public static Brush DataMacro
        {
            get
            {
                return Theme.ResourceBrush(BrushKeys.DataMacro);
            }
        }

        public static Brush DataRise
        {
            get
            {
                return Theme.ResourceBrush(BrushKeys.DataRise);
            }
        }

        public static Brush DataSecurityName
        {
            get
            {
                return Theme.ResourceBrush(BrushKeys.SecurityName);
            }
        }

        public static Brush DataWhite
        {
            get
            {
                // Reads the TextHighlight key, whatever the property name suggests.
                return Theme.ResourceBrush(BrushKeys.TextHighlight);
            }
        }

        public static Brush LabelForeground
        {
            get
            {
                return Theme.ResourceBrush("Label.Static.Foreground");
            }
        }

        public static Brush DateRed
        {
            get
            {
                // DateRed and DateRedHalf read two separate literal keys, so changing one resource
                // leaves the other as it was.
                return Theme.ResourceBrush("BaseBrush.001");
            }
        }

        public static Brush DateRedHalf
        {
            get
            {
                return Theme.ResourceBrush("Brush.HalfRed");
            }
        }

        public static Brush ModuleBackground
        {
            get
            {
                return Theme.ResourceBrush(BrushKeys.Module);
            }
        }

        public static Brush ModuleBorder
        {
            get
            {
                return Theme.ResourceBrush(BrushKeys.Border);
            }
        }

        public static Brush ModuleForeground
        {
            get
            {
                return Theme.ResourceBrush(BrushKeys.Text);
            }
        }

        public static Brush StaticText
        {
            get
            {
                // StaticText reads the literal "Brush.Text" key while ModuleForeground reads
                // BrushKeys.Text; the two meet only if that constant holds the same string.
                return Theme.ResourceBrush("Brush.Text");
            }
        }

        public static Brush BorderGridLine
        {
            get
            {
                // Uses the literal "Brush.Border" rather than BrushKeys.Border, which ModuleBorder
                // reads.
                return Theme.ResourceBrush("Brush.Border");
            }
        }

        public static Brush GridLine
        {
            get
            {
                return Theme.ResourceBrush("Brush.GridLine");
            }
        }

        public static Brush HighLight
        {
            get
            {
                return Theme.ResourceBrush(BrushKeys.HighLight);
            }
        }

        public static Brush HighLightBorder
        {
            get
            {
                return Theme.ResourceBrush(BrushKeys.HighLightBorder);
            }
        }

        public static Brush Transparent
        {
            get
            {
                // Read from the theme like the rest, not from the built-in Brushes.Transparent, so
                // the theme decides its value.
                return Theme.ResourceBrush(BrushKeys.Transparent);
            }
        }

        public static Brush OpacityControl
        {
            get
            {
                return Theme.ResourceBrush(BrushKeys.OpacityControl);
            }
        }

        public static Brush Control
        {
            get {
                return Theme.ResourceBrush(BrushKeys.Control);
            }
        }

        public static Brush OtherBorder
        {
            get
            {
                return Theme.ResourceBrush(BrushKeys.OtherBorder);
            }
        }
    }
}
