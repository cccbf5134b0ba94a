/*
 * Reads and writes the font settings kept in the theme resource dictionary that holds
 * "FontWeight.Default", found lazily from the application resources. The setters write a weight, a
 * family or a whole size scale into that dictionary and then raise a refresh. Weight and family
 * raise a language-changed event with the unchanged language id; size raises a font-size
 * notification. Sizes read through the indexer fall back to 14, the fixed properties give the
 * baseline scale of 11 to 17, and LengthFix and IsBigger compare the current normal size with that
 * scale. The text helpers build FormattedText with a typeface made once in the constructor.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.UI
{
   public class SourceFont
   {
       #region 单例实现
       private ResourceDictionary _fontsResources;
       public ResourceDictionary FontsResources
       {
           get
           {
               if (this._fontsResources == null)
               {
                   this._fontsResources = Theme.FindResourceDictionary("FontWeight.Default", Application.Current.Resources);
               }
               return this._fontsResources;
           }
           private set
           {
               this._fontsResources = value;
           }
       }
       //在类中设置一个私有的静态变量，用来保存类的唯一的实例
       internal static SourceFont Current { get; set; } = new SourceFont();

       //设置类的构造函数为私有的，是为了保证该类不被实例化
       private SourceFont()
       {
           // The typeface is built once from the family in force at construction. Later
           // SetFontFamily calls do not change it, so only the six-argument MakeFormattedText
           // applies a new family.
           tf = new Typeface(this.DefaultFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
       }
       #endregion

       public double this[string fontkey]
       {
           get
           {
               if (string.IsNullOrEmpty(fontkey) || FontsResources == null)
               {
                   return 14;
               }
               var fontsize = FontsResources[fontkey];
               if(fontsize==null)
               {
                   return 14;
               }
               // This is an unboxing cast: a stored value that is not a boxed double, such as an
               // int, throws InvalidCastException.
               return (double)fontsize;
           }
       }

       public void SetFontWeight(FontWeight WightValue)
       {
           if (FontsResources != null)
           {
               FontsResources["FontWeight.Default"] = WightValue;
               // The language id does not change; the event only prompts listeners to redraw with
               // the new weight.
               Theme.Languages.RaiseLanguageChanged(Theme.Languages.CurrentLanguageID);
           }
       }

       public void SetFontSize(double n)
       {
           if (FontsResources != null)
           {
               // Writes seven sizes spaced by 1 around n. n = 14 gives 11 to 17, the baseline
               // properties below; n = 16 gives 13 to 19.
               FontsResources["FontSize.Smallest"] = n - 3;
               FontsResources["FontSize.Smaller"] = n - 2;
               FontsResources["FontSize.Small"] = n - 1;
               FontsResources["FontSize.Normal"] = n;
               FontsResources["FontSize.Big"] = n + 1;
               FontsResources["FontSize.Bigger"] = n + 2;
               FontsResources["FontSize.Biggest"] = n + 3;
               Theme.Fonts.RaiseFontsizeChanged(n);
           }
       }

       public void SetFontFamily(FontFamily family)
       {
           if (FontsResources != null)
           {
               FontsResources["FontFamily.Default"] = family;
               Theme.Languages.RaiseLanguageChanged(Theme.Languages.CurrentLanguageID);
           }
       }

       //用于长度修正
       public double LengthFix
       {
           get
           {
               double val = Current["FontSize.Normal"];
               // Compares exactly with the baseline 14. A normal size of 16 gives 1.1, 18 gives
               // 1.2, and any other size, 15 included, gives 1.0.
               if (val == Current.Normal + 2)
               {
                   return 1.1;
               }
               else if (val == Current.Normal + 4)
               {
                   return 1.2;
               }
               else
               {
                   return 1.0;
               }
           }
       }

       internal event FontSizeChangedEventHandler FontSizeChanged;

       internal void RaiseFontsizeChanged(double size)
       {
           if (this.FontSizeChanged != null)
           {
               FontSizeChanged(size);
           }
       }

       #region fast properity
       /// <summary>
       /// These are fixed baseline values, not the current resources; read the indexer for the
       /// sizes in force.
       /// </summary>
       public double Smallest
       {
           get
           {
               return 11;
           }
       }
       public double Smaller
       {
           get
           {
               return 12;
           }
       }
       public double Small
       {
           get
           {
               return 13;
           }
       }

       public double Normal
       {
           get
           {
               return 14;
           }
       }

       public double Big
       {
           get
           {
               return 15;
           }
       }
       public double Bigger
       {
           get
           {
               return 16;
           }
       }
       public double Biggest
       {
           get
           {
               return 17;
           }
       }

       public double FontSize28
       {
           get
           {
               // Falls back to 14, like any key, when the resource is missing.
               return Current["FontSize.28"];
           }
       }
       public double FontSize36
       {
           get
           {
               return Current["FontSize.36"];
           }
       }
       #endregion fast properity
       public FontWeight FontWeight
       {
           get
           {
               if (FontsResources == null)
               {
                   return FontWeights.Normal;
               }
               var foneweight = FontsResources["FontWeight.Default"];

               // Any stored value that is not a FontWeight gives Normal.
               if (foneweight is FontWeight)
               {
                   var perfect = (FontWeight)foneweight;
                   return perfect;
               }
               return FontWeights.Normal;
           }

       }

       public FontFamily DefaultFontFamily
       {
           get
           {
               if (FontsResources == null)
               {
                   return new FontFamily("Microsoft YaHei");
               }
               return FontsResources["FontFamily.Default"] as FontFamily ?? new FontFamily("Microsoft YaHei");
           }
       }

       /// <summary>
       /// True only when the normal size is exactly 16, as after SetFontSize(16); IsBiggest needs
       /// exactly 18.
       /// </summary>
       public bool IsBigger => Theme.Fonts["FontSize.Normal"] == (Normal + 2);
       public bool IsBiggest => Theme.Fonts["FontSize.Normal"] == (Normal + 4);
       #region 创建icon文本、替代autoSizetextblock
       /// <summary>
       /// 创建icon文本、替代autoSizetextblock
       /// </summary>
       /// <param name="text"></param>
       /// <param name="brush"></param>
       /// <param name="size"></param>
       /// <returns></returns>
       public FormattedText MakeFormattedText(string text, Brush brush, double size)
       {

           // Uses the current culture, left-to-right flow and the DPI scale from
           // WeldalioOSHelpers.
           FormattedText ftxt = new FormattedText(text, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, this.tf, size, brush, WeldalioOSHelpers.GetDpiScale());
           return ftxt;

       }

       public FormattedText MakeFormattedText(string text, Brush brush, double size, FontWeight weight, FontFamily fontFamily, System.Globalization.CultureInfo info)
       {

           // Weight and family are applied over the whole text, replacing those of the shared
           // typeface.
           FormattedText ftxt = new FormattedText(text, info, FlowDirection.LeftToRight, this.tf, size, brush, WeldalioOSHelpers.GetDpiScale());
           ftxt.SetFontWeight(weight);
           ftxt.SetFontFamily(fontFamily);
           return ftxt;

       }
       private Typeface tf;

       /// <summary>
       /// 对文字添加下划线
       /// </summary>
       /// <param name="formattedText"></param>
       /// <returns></returns>
       public FormattedText SetTextDecorations(FormattedText formattedText)
       {
           // Changes the given object in place and returns that same object.
           formattedText.SetTextDecorations(TextDecorations.Underline);
           return formattedText;
       }


       public double GetTextHeight(string fontkey)
       {
           // Measures a one-character FormattedText at the size and returns its height, which is
           // the height of one line.
           return MakeFormattedText("国", Brushes.White, Theme.Fonts[fontkey]).Height;
       }

       public double GetTextHeight(double fontsize)
       {
           return MakeFormattedText("国", Brushes.White, fontsize).Height;
       }
       #endregion
   }

   /// <summary>
   /// Event data that carries size, family and weight together.
   /// </summary>
   public class ThemeFontEventArgs : EventArgs
   {
       public double FontSize { get; set; }
       public FontFamily FontFamily { get; set; }
       public FontWeight FontWeight { get; set; }
   }
}
