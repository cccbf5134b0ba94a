/*
 * Builds a panel that turns one colour into a ladder of Level shades and can push the first of
 * them into the running theme. The slider or the hex box feeds Calc. Calc converts the colour to
 * hue, saturation and brightness, spreads saturation and brightness into Level steps around the
 * input values, converts each step back to a hex string and paints the ToolItem rows that
 * MakeItemPanel built. ApplyBtn_Click copies the first four row colours into a clone of the
 * current colour scheme and applies it.
 */
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Weldalio.Common
{
    using Weldalio.UI.Controls;
    using WelmeVan;
    public class CalcBrushControl : UserControl, INewThemeColorChangedInterface
    {
        /// <summary>
        /// Setting Level rebuilds the rows at once but leaves them uncoloured until the next Calc,
        /// for example after a text or radio change.
        /// </summary>
        public int Level { 
            get => _level; 
            set {
                _level = value;
                MakeItemPanel();
            }
        }

        /// <summary>
        /// MakeItemPanel replaces this text, and the constructor calls it, so this text is never
        /// shown.
        /// </summary>
        private TextBlock TitleBlock = new TextBlock()
        {
            Text = "{Level}阶色值计算",
            HorizontalAlignment = HorizontalAlignment.Center
        };

        private WrapPanel Panel = new WrapPanel()
        {
            Orientation = Orientation.Vertical
        };

        /// <summary>
        /// The maximum is 0xFFFFFF, so every slider position maps to six hex digits after the fixed
        /// FF alpha added in Sl_ValueChanged.
        /// </summary>
        private Slider ColorSlider = new Slider()
        {
            Width = 200,
            Margin = new Thickness(4),
            Minimum = 0,
            Maximum = 16777215,
            FocusVisualStyle = null
        };

        /// <summary>
        /// Holds the rows in the same order as Panel's children, so UpdateUI and ApplyBtn_Click can
        /// index into it by shade number.
        /// </summary>
        private List<ToolItem> ListCalcToolItems = new List<ToolItem>();

        /// <summary>
        /// This is set before TextChanged is hooked up, so the starting value triggers no
        /// calculation.
        /// </summary>
        private TextBox ColorValueBox = new TextBox()
        {
            Text = "#FF000000",
            Width = 90,
            Margin = new Thickness(0,2,4,2)
        };

        private TextBox BrushBox = new TextBox()
        {
            Width = 110,
            Margin = new Thickness(4,2,4,2),
            IsReadOnly = true
        };

        private Button ApplyBtn = new Button()
        {
            Content = "测试应用",
            Margin = new Thickness(4),
            Width = 110
        };

        /// <summary>
        /// Checked is set here before Radio_Checked is attached, so it raises no calculation. This
        /// choice reaches CalcHsbs as IsOpposite.
        /// </summary>
        private RadioButton Radio1 = new RadioButton()
        {
            Content = "颜色饱和度与亮度成反比",
            GroupName = "hsb",
            Margin = new Thickness(4),
            IsChecked = true
        };

        private RadioButton Radio2 = new RadioButton()
        {
            Content = "颜色饱和度与亮度成正比",
            GroupName = "hsb",
            Margin = new Thickness(4)
        };

        private CheckBox ApplyNowCheck = new CheckBox()
        {
            IsChecked = false,
            Content = "实时生效",
            Margin = new Thickness(4)
        };

        private int _level = 10;

        public CalcBrushControl()
        {
            // With LastChildFill off, every child keeps its own height, and the Dock.Top additions
            // below stack in call order: title, slider row, options, shade rows, then the apply
            // button.
            DockPanel doc_root = new DockPanel()
            {
                LastChildFill = false,
                HorizontalAlignment = HorizontalAlignment.Center
            };

            StackPanel ColorSliderPanel = new StackPanel()
            {
                Orientation = Orientation.Horizontal
            };

            ColorSliderPanel.Children.Add(ColorSlider);
            ColorSliderPanel.Children.Add(BrushBox);
            ColorSliderPanel.Children.Add(ColorValueBox);

            doc_root.AddChild(TitleBlock, Dock.Top);
            doc_root.AddChild(ColorSliderPanel, Dock.Top);

            StackPanel panel = new StackPanel()
            {
                Orientation = Orientation.Vertical,
                HorizontalAlignment = HorizontalAlignment.Right
            };
            panel.Children.Add(Radio1);
            panel.Children.Add(Radio2);
            panel.Children.Add(ApplyNowCheck);

            DockPanel dockPanel = new DockPanel()
            {
                LastChildFill=false,
            };

            dockPanel.AddChild(panel,Dock.Right);
            doc_root.AddChild(dockPanel, Dock.Top);

            doc_root.AddChild(Panel, Dock.Top);

            doc_root.AddChild(ApplyBtn, Dock.Top);

            BorderThickness = new Thickness(0,1,0,1);
            this.SetBorderBrushKey(BrushKeys.L4);
            Padding = new Thickness(4);
            // Handlers are attached only after the controls are set up. MakeItemPanel then creates
            // the default ten rows before the tree becomes the content.
            ColorSlider.ValueChanged += Sl_ValueChanged;
            ColorValueBox.TextChanged += ColorValueBox_TextChanged;
            ApplyBtn.Click+= ApplyBtn_Click;
            Radio1.Checked+= Radio_Checked;
            Radio2.Checked += Radio_Checked;
            MakeItemPanel();
            this.Content = doc_root;
        }

        /// <summary>
        /// Only Checked is handled, because choosing either button fires Checked on that button.
        /// That is enough to rerun the calculation with the new IsOpposite value.
        /// </summary>
        private void Radio_Checked(object sender ,RoutedEventArgs e)
        {
            Calc(ColorValueBox.Text);
        }

        private void ColorValueBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox t = sender as TextBox;
            Calc(t.Text);
            // With live mode on, every edit also raises the button's Click event, so
            // ApplyBtn_Click rebuilds and applies the theme on each keystroke or slider move.
            if (ApplyNowCheck.IsChecked.Value)
            {
                RoutedEventArgs routedEventArgs = new RoutedEventArgs(Button.ClickEvent);
                ApplyBtn.RaiseEvent(routedEventArgs);
            }
        }

        private void Calc(string HexNumber)
        {
            // Runs only when the text has nine characters and the box contains "#FF", as in
            // "#FF3366CC"; partial typing is ignored. Any exception from parsing or from the shade
            // calculation is logged, and the previous shades stay in place.
            if (HexNumber.Length == 9 && ColorValueBox.Text.Contains("#FF"))
            {
                try
                {
                    Color rgb = (Color)ColorConverter.ConvertFromString(HexNumber); //由16进制数值转换为颜色
                    BrushBox.Background = new SolidColorBrush(rgb); //更改BRUSH控件颜色
                    float[] hsb = rgb2hsb(rgb.R, rgb.G, rgb.B); //根据颜色算出HSB （这个可以直接拿来用，不需要去理解其中的原理，都是数学公式，但是很好理解）
                    List<List<float>> ListHSB = CalcHsbs(hsb, Level, Radio1.IsChecked.Value); //根据设定的Level及选择，计算出相应的颜色层级
                    // The input RGB goes along as BaseRgb, which hsb2rgb reads only in its default
                    // branch.
                    List<string> Colors = CalcRgbs(ListHSB, new int[] { rgb.R, rgb.G, rgb.B });
                    UpdateUI(Colors);
                }
                catch(Exception ec)
                {
                    LogHelper.Quote.LogError(ec.ToString());
                } 
            }
        }
        private void ApplyBtn_Click(object sender, RoutedEventArgs e)
        {
            // Changes are made on a clone, so the live scheme changes only at ApplyColorScheme
            // below. Rows 0 to 3 are read, so Level must be at least 4.
            ThemeColorScheme dic = Theme.CloneColorScheme(ResourcesManager.Current.ThemeName);//克隆当前皮肤
            // Each key is written twice: once as the Color entry, whose key is the brush key with
            // "Brush." replaced by "Color.", and once as the matching SolidColorBrush.
            dic.ModifyColor(BrushKeys.F1.Replace("Brush.", "Color."), ListCalcToolItems[0].CurrentColor);
            dic.ModifyColor(BrushKeys.F2.Replace("Brush.","Color."), ListCalcToolItems[1].CurrentColor);
            dic.ModifyColor(BrushKeys.F3.Replace("Brush.", "Color."), ListCalcToolItems[2].CurrentColor);
            dic.ModifyColor(BrushKeys.F4.Replace("Brush.", "Color."), ListCalcToolItems[3].CurrentColor);

            dic.ModifyBrush(BrushKeys.F1, new SolidColorBrush(ListCalcToolItems[0].CurrentColor));
            dic.ModifyBrush(BrushKeys.F2, new SolidColorBrush(ListCalcToolItems[1].CurrentColor));
            dic.ModifyBrush(BrushKeys.F3, new SolidColorBrush(ListCalcToolItems[2].CurrentColor));
            dic.ModifyBrush(BrushKeys.F4, new SolidColorBrush(ListCalcToolItems[3].CurrentColor));

            // L1 and L2 reuse the third and fourth shades rather than getting their own.
            dic.ModifyBrush(BrushKeys.L1, new SolidColorBrush(ListCalcToolItems[2].CurrentColor));
            dic.ModifyBrush(BrushKeys.L2, new SolidColorBrush(ListCalcToolItems[3].CurrentColor));


            ResourcesManager.Current.ApplyColorScheme(System.Windows.Application.Current.Resources, dic);//开始应用
            // This is raised only after the resources are replaced, so listeners read the new
            // scheme.
            Theme.RaiseThemeColorChanged();
        }
        private void Sl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (e.NewValue == 0)
            {
                ColorValueBox.Text = "#FF000000";
            }

            // Example: 255 becomes "ff", is padded to "0000ff" and gives "#FF0000FF". The box's
            // TextChanged then drives Calc.
            string NewValue = Convert.ToString((long)e.NewValue, 16);
            ColorValueBox.Text = "#FF" + NewValue.PadLeft(6, '0').ToUpper();
        }
        private void MakeItemPanel()
        {
            // Panel and ListCalcToolItems are cleared and refilled together so that their indexes
            // stay matched.
            TitleBlock.Text = string.Format("{0}阶色值计算", Level);
            Panel.Children.Clear();
            ListCalcToolItems.Clear();
            for (int i = 0; i < Level; i++)
            {
                ToolItem item = new ToolItem();
                item.KeyValueBox.Text = string.Format("色阶{0}", i + 1);
                item.BrushValueBox.IsReadOnly = true;
                Panel.Children.Add(item);
                ListCalcToolItems.Add(item);
            }
        }
        private void UpdateUI(List<string> ListColors)
        {
            // i walks ListCalcToolItems in step with ListColors, whose length is Level as built by
            // CalcHsbs.
            int i = 0;
            foreach (string c in ListColors)
            {
                Color rgb = (Color)ColorConverter.ConvertFromString(c); //由16进制数值转换为颜色
                ListCalcToolItems[i].ColorBlock.Background = new SolidColorBrush(rgb);
                // The box shows the brush's ToString, which is the #AARRGGBB form of its colour.
                ListCalcToolItems[i].BrushValueBox.Text = string.Format(@"{0}", ListCalcToolItems[i].ColorBlock.Background);
                i++;
            }
        }
        public static float[] rgb2hsb(int rgbR, int rgbG, int rgbB)
        {
            bool bl_r = 0 <= rgbR && rgbR <= 255;
            bool bl_g = 0 <= rgbG && rgbG <= 255;
            bool bl_b = 0 <= rgbB && rgbB <= 255;
            if (!bl_r || !bl_g || !bl_b)
            {
                MessageBox.Show("颜色输入不正确");
            }
            int[] arr = new int[] { rgbR, rgbG, rgbB };
            Array.Sort(arr);
            // After sorting, the largest channel gives brightness, and the spread between the
            // largest and smallest gives saturation.
            int MaxValue = arr[2]; //最大数为V,最小数为min
            int MinValue = arr[0];
            float hsbV = MaxValue / 255f;
            float hsbS = MaxValue == 0 ? 0 : (MaxValue - MinValue) / (float)MaxValue; //v不为0， s = (v-min)/v = 1-min/v
            float hsbH = 0;
            // Example for (255, 128, 0): max is 255 and min is 0, so V = 1 and S = 1. R is largest
            // and G ≥ B, so H = 128 × 60 / 255 ≈ 30.1 degrees. Red is tested first, so a tie with
            // red takes the red branch.
            if (MaxValue == rgbR && rgbG >= rgbB)
            {
                hsbH = (((rgbG - rgbB) * 60f) / (MaxValue - MinValue) + 0);
            }
            else if (MaxValue == rgbR && rgbG < rgbB) //v为R, h =(g-b)*60/(higest-lowest)+360
            {
                hsbH = (((rgbG - rgbB) * 60f) / (MaxValue - MinValue) + 360);
            }
            else if (MaxValue == rgbG) //v为G, h =(b-r)*60/(higest-lowest)+120
            {
                hsbH = (((rgbB - rgbR) * 60f) / (MaxValue - MinValue) + 120);
            }
            else if (MaxValue == rgbB) //v为B, h =(r-g)*60/(higest-lowest)+240
            {
                hsbH = (((rgbR - rgbG) * 60f) / (MaxValue - MinValue) + 240);
            }
            //HSB赋值
            return new float[3] { hsbH, hsbS, hsbV };
        }
        public static string hsb2rgb(float h, float s, float v,int[] BaseRgb)
        {
            bool bl_s = 0 <= s && s <= 1;
            bool bl_v = 0 <= v && v <= 1;
            // A saturation or brightness outside 0 to 1 yields opaque black instead of a shade.
            if (!bl_s || !bl_v)
            {
                return "#FF000000";
            }
            float r = 0f;
            float g = 0f;
            float b = 0f;
            // hi picks the 60-degree sector of the hue and f is the position inside it. p, q and t
            // are the low, falling and rising channel levels for that sector.
            int hi = (int)(h / 60f % 6);
            float f = h/ 60 - hi;
            float p = v * (1 - s);
            float q = v * (1 - f * s);
            float t = v * (1 - (1 - f) * s);
            // Example with h = 120, s = 1 and v = 0.5: hi = 2, f = 0, p = 0 and t = 0, so r = 0, g
            // = 0.5 and b = 0. The result is "#007f00", since 127.5 is truncated to 127.
            switch (hi)
            {
                case 0:
                    r = v;
                    g = t;
                    b = p;
                    break;
                case 1:
                    r = q;
                    g = v;
                    b = p;
                    break;
                case 2:
                    r = p;
                    g = v;
                    b = t;
                    break;
                case 3:
                    r = p;
                    g = q;
                    b = v;
                    break;
                case 4:
                    r = t;
                    g = p;
                    b = v;
                    break;
                case 5:
                    r = v;
                    g = p;
                    b = q;
                    break;
                default:
                    r += (BaseRgb[0] - r) * (1-s);
                    g += (BaseRgb[1] - g) * (1 - s);
                    b += (BaseRgb[2] - b) * (1 - s);
                    r = r * v;
                    g = g * v;
                    b = b * v;
                    return "#" + Convert.ToString((int)r, 16).PadLeft(2, '0') + Convert.ToString((int)g, 16).PadLeft(2, '0') + Convert.ToString((int)b, 16).PadLeft(2, '0');
            }
            // Channels are truncated, not rounded, and written in lowercase without an alpha part.
            // ColorConverter reads such six-digit strings as opaque.
            int[] rgb = new int[3] { (int)(r * 255.0), (int)(g * 255.0), (int)(b * 255.0) };
            return "#" + Convert.ToString(rgb[0], 16).PadLeft(2, '0') + Convert.ToString(rgb[1], 16).PadLeft(2, '0') + Convert.ToString(rgb[2], 16).PadLeft(2, '0');
        }

        /// <summary>
        /// 计算出不同深浅的颜色成分值
        /// </summary>
        /// <param name="BaseHSB">输入的HSB成分</param>
        /// <param name="Level">要计算的等级</param>
        /// <param name="IsOpposite">深浅颜色是否满足对比度与饱和度二者成反比关系</param>
        /// <returns></returns>
        private List<List<float>> CalcHsbs(float[] BaseHSB,int Level,bool IsOpposite)
        {
            // Example with Level 10 and base saturation 0.35: the step is 0.1. The upward loop
            // adds about 0.35 to 0.95, and the downward loop prepends 0.25, 0.15 and 0.05. The
            // input value stays one of the entries, and float accumulation can shift the end
            // points slightly.
            float StepSize = (float)1 / Level; //步进值为 1/层级
            List<float> ListS = new List<float>();

            float CalcValue = BaseHSB[1];
            while (CalcValue <= 1)
            {
                ListS.Add(CalcValue);
                CalcValue += StepSize;
            }
            CalcValue = BaseHSB[1] - StepSize;
            while (CalcValue >= 0)
            {
                ListS.Insert(0,CalcValue);
                CalcValue -= StepSize;
            }//生成对比度数值--首先，对比度一定包含了该HSB数值，保证UI统一性，同时在二者左右扩散

            List<float> ListB = new List<float>();
            CalcValue = BaseHSB[2];
            while (CalcValue <= 1)
            {
                ListB.Add(CalcValue);
                CalcValue += StepSize;
            }
            CalcValue = BaseHSB[2] - StepSize;
            while (CalcValue >= 0)
            {
                ListB.Insert(0,CalcValue);
                CalcValue -= StepSize;
            }//生成饱和度数值--首先，饱和度一定包含了该HSB数值，保证UI统一性，同时在二者左右扩散

            // For Level 10, Depth is 0.01, so each of the first five brightness steps gains 0.06
            // wherever that keeps it at or below 1.
            float Depth = (float)1 / (Level * Level); //深度步进值--在计算饱和度基础上，再上调亮度，使得整体颜色提亮

            for (int i = 0; i < Level; i++)//亮度步进小于饱和度步进，从而保持整体色系不发生明显变化
            {
                if (ListB[i] + Depth * 6 <= 1 && i < Level/2)
                {
                    ListB[i] += Depth * 6;
                }
            }

            // On the light theme the last four brightness steps are overwritten with fixed
            // near-white values, which needs Level to be at least 4.
            if (ResourcesManager.Current.ThemeName.Equals("ThemeLight"))
            {
                ListB[Level - 4] = 0.93f;
                ListB[Level - 3] = 0.94f;
                ListB[Level - 2] = 0.95f;
                ListB[Level - 1] = 0.96f;
            }//修改部分亮度数值，以增加亮度显示的范围，这个只针对浅主题，不然没有白色显示

            List<List<float>> ListHSBs = new List<List<float>>();

            for (int i = 0; i < Level; i++)
            {
                // Hue stays fixed. With IsOpposite, saturation is read from the end of ListS, so
                // saturation falls as brightness rises through the list; otherwise both rise
                // together. Only the first Level entries of each list are used.
                List<float> ListFoc = new List<float> { BaseHSB[0], IsOpposite ? ListS[Level - i-1]: ListS[i] , ListB[i]};
                ListHSBs.Add(ListFoc);
            }

            if (ResourcesManager.Current.ThemeName.Equals("ThemeLight"))
            {
                // After the reverse, the first row and F1 get the near-white end.
                ListHSBs.Reverse();
            }//对于浅主题，La颜色深度一定要大于Lb，因此二者对调下位置

            return ListHSBs;
        }

        /// <summary>
        /// 根据只得HSB值，计算出相应的RGB
        /// </summary>
        /// <param name="ListHSB"></param>
        /// <param name="BaseRgb"></param>
        /// <returns></returns>
        /// <summary>
        /// A palette's colours under the theme keys this tool applies its shades to (ApplyBtn_Click): the
        /// first four shades are F1-F4, and L1, L2 take the third and fourth. No file keys the further
        /// shades, so they are left out. Keys are the scheme's brush keys, values "#rrggbb".
        /// </summary>
        public static Dictionary<string, string> CalcColors(List<List<float>> ListHSB, int[] BaseRgb)
        {
            var keys = new[] { BrushKeys.F1, BrushKeys.F2, BrushKeys.F3, BrushKeys.F4 };
            var colors = new Dictionary<string, string>();
            for (int i = 0; i < keys.Length && i < ListHSB.Count; i++)
            {
                colors[keys[i]] = hsb2rgb(ListHSB[i][0], ListHSB[i][1], ListHSB[i][2], BaseRgb);
            }
            // L1 and L2 are added only when all four F keys were filled, which means ListHSB had
            // at least four entries.
            if (colors.Count == keys.Length)
            {
                colors[BrushKeys.L1] = colors[BrushKeys.F3];
                colors[BrushKeys.L2] = colors[BrushKeys.F4];
            }
            return colors;
        }

        private List<string> CalcRgbs(List<List<float>> ListHSB, int[] BaseRgb)
        {
            List<string> ListRgb = new List<string>();
            foreach (List<float> foc in ListHSB)
            {
                // Produces one hex string per HSB entry in the same order, so UpdateUI can pair
                // the strings with rows by index.
                string rgb = hsb2rgb(foc[0], foc[1], foc[2], BaseRgb);
                ListRgb.Add(rgb);
            }
            return ListRgb;
        }

        public void HandleThemeColorChanged()
        {
            // Recalculates from the current box text, because CalcHsbs reads the active theme name
            // and the same input gives different shades after a theme switch.
            Calc(ColorValueBox.Text);
        }
    }
}
