/*
 * Static helpers shared by the B2B trading code: they parse '&'/'=' strings, look up window
 * handles in XiaDanHelper.list_hWndLogin, map IntradeMode to and from lowercase words, and build
 * the pipe-delimited field-ID string. ResetCalculatorIds and Calculate work as a pair: the first
 * swaps each calculated field for the base fields it needs so their values can be requested, and
 * the second writes the calculated values back into the same dictionary. The remaining methods
 * build a blurred copy of an element, marshal structs to and from unmanaged memory, and format a
 * security code.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI.Theming;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Product.B2B
{
    public static partial class IntradeUtility
    {

        /// <summary>
        /// Splits on '&amp;', then on '=', keeping only the first two pieces, so
        /// "a=1&amp;b=&amp;c=2=3" yields a→1 and c→2. Pairs with an empty key or value are dropped,
        /// and a repeated key keeps its last value. data must not be null.
        /// </summary>
        public static Dictionary<string, string> ParseTransData(string data)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();

            var parts = data.Split('&');

            foreach (var item_kv in parts)
            {
                var kv = item_kv.Split('=');
                if (kv.Length >= 2)
                {
                    var key = kv[0];
                    var val = kv[1];
                    if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(val))
                    {
                        dic[key] = val;
                    }

                }
            }
            return dic;
        }

        /// <summary>
        /// 获取登录程序数据
        /// </summary>
        /// <param name="name"></param>
        /// <param name="_handle"></param>
        /// <returns></returns>
        public static XiaDanHelper.hwndLoginClass GetDataByHandle(string name, int _handle)
        {
            // The name is compared ignoring case under the current culture and the handle must
            // match exactly; returns null when no entry matches.
            foreach (var item in XiaDanHelper.list_hWndLogin)
            {
                if (item.ExeName.Equals(name, System.StringComparison.CurrentCultureIgnoreCase) && item.handle == _handle)
                {
                    return item;
                }
            }
            return null;
        }

        public static int GetXiaDanHandle(int hWnd = -1)
        {
            // A positive handle is used only if it still names a live window; otherwise, including
            // the default -1, the first logged-in Xiadan entry is used, which may itself be -1.
            if (hWnd > 0 && Weldalio.UI.Theming.WinApi.IsWindow(new IntPtr(hWnd)))
            {
                return hWnd;
            }

            // 如果硬格指定，没有找到 窗口句柄，则使用 已登录状态的 窗口句柄指定
            return GetFirstHandle("Xiadan");
        }

        /// <summary>
        /// 获取第一个exe 窗口句柄；!!!只获取已经登录的窗口；
        /// </summary>
        public static int GetFirstHandle(string name)
        {
            // Unlike GetDataByHandle, this name comparison is ordinal and case-sensitive, and
            // entries not logged in are skipped; -1 means none was found.
            foreach (var item in XiaDanHelper.list_hWndLogin)
            {
                if (item.ExeName.Equals(name) && item.is_login)
                    return item.handle;
            }
            return -1;
        }

        public static string IntradeModeToString(IntradeMode trade_mode)
        {
            string mode = "";
            // Any other value, such as MODE_NONE, yields an empty string.
            switch (trade_mode)
            {
                case IntradeMode.MODE_START:
                    mode = "start";
                    break;
                case IntradeMode.MODE_CLOSE:
                    mode = "close";
                    break;
                case IntradeMode.MODE_LOCK:
                    mode = "lock";
                    break;
                case IntradeMode.MODE_UNLOCK:
                    mode = "unlock";
                    break;
            }
            return mode;
        }

        public static IntradeMode IntradeModeFromString(string trade_mode_string)
        {
            IntradeMode trade_mode = IntradeMode.MODE_NONE;
            // Matching is exact and case-sensitive, so this inverts IntradeModeToString for the
            // four named modes; unknown text or null gives MODE_NONE.
            switch (trade_mode_string)
            {
                case "start":
                    trade_mode = IntradeMode.MODE_START;
                    break;
                case "close":
                    trade_mode = IntradeMode.MODE_CLOSE;
                    break;
                case "lock":
                    trade_mode = IntradeMode.MODE_LOCK;
                    break;
                case "unlock":
                    trade_mode = IntradeMode.MODE_UNLOCK;
                    break;
            }
            return trade_mode;
        }

        /// <summary>
        /// 拼接行权data的ids数据，根据 IDSChangeCommand 委托协议
        /// </summary>
        public static string JoinIntradeDataIds(List<IntradeField> fields, bool need_calc = false)
        {
            if (fields == null || fields.Count <= 0)
                return string.Empty;

            // With need_calc, calculated fields are first replaced by their base fields, so the ID
            // string requests the inputs that Calculate will need.
            if (need_calc)
            {
                fields = ResetCalculatorIds(fields);
            }

            var id_list = fields.Select(f => f.IntradeID).ToList();

            // xd_2102 is appended once if absent, so fields with IDs a and b give "|a|b|xd_2102|",
            // with the delimiter at both ends.
            if (!id_list.Contains("xd_2102"))
            {
                id_list.Add("xd_2102");
            }
            var result = string.Join("|", id_list);

            if (!string.IsNullOrEmpty(result))
            {
                result = "|" + result + "|";
            }
            return result;
        }

        /// <summary>
        /// 替换字段中的计算字段
        /// </summary>
        public static List<IntradeField> ResetCalculatorIds(List<IntradeField> fields)
        {

            if (fields == null)
            {
                return null;
            }

            // Works on a copy, so the caller's list stays unchanged; only null input returns null.
            List<IntradeField> fields1 = new List<IntradeField>(fields);

            var calc_ids = fields1.Where((id) => IntradeCalculatorCenter.IsCalclatorId(id)).ToList();

            if (calc_ids.Any())
            {
                foreach (var id in calc_ids)
                {
                    // Each calculated field is removed, then its base fields are appended at the
                    // end if not already present, so a base shared by two calculated fields
                    // appears once. Items from GetCalcBaseIds that are not an IntradeField are
                    // skipped.
                    fields1.Remove(id);
                    var fs = IntradeCalculatorCenter.GetCalcBaseIds(id);
                    foreach (var item in fs)
                    {
                        if (item is IntradeField f && fields1.IndexOf(f) < 0)
                            fields1.Add(f);
                    }
                }
            }
            return fields1;
        }


        /// <summary>
        /// 解析数据到 字段行权字段
        /// </summary>
        public static void MergeFieldDictionary(Dictionary<Field, object> target, Dictionary<Field, object> origin)
        {
            if (target == null || origin == null)
            {
                return;
            }

            // Values from origin overwrite matching keys in target; keys found only in target are
            // kept.
            foreach (var item in origin)
            {
                target[item.Key] = item.Value;
            }
        }

        public static void Calculate(ICollection<IntradeField> fields, Security security, Dictionary<Field, object> dic)
        {
            foreach (var intradeField in fields)
            {
                // Each calculated field is computed from security and the values already in dic,
                // and its result is written back into dic. A calculated field later in the
                // collection can therefore see earlier results; other fields are left unchanged.
                if (IntradeCalculatorCenter.IsCalclatorId(intradeField))
                {
                    var value = IntradeCalculatorCenter.Calc(intradeField, security, dic);
                    dic[intradeField] = value;
                }
            }
        }

        /// <summary>
        /// 创建磨砂画布
        /// </summary>
        public static Grid CreateVisualBrushGrid(this FrameworkElement visual_element, FrameworkElement cover_element = null)
        {
            var grid = new Grid();
            var border = new Border();
            var brush = new VisualBrush();
            // The brush paints a live image of visual_element, scaled to fill while keeping its
            // aspect ratio, and the blur applies only to that image.
            brush.Visual = visual_element;

            brush.Stretch = System.Windows.Media.Stretch.UniformToFill;
            border.Background = brush;

            border.Effect = new BlurEffect()
            {
                Radius = 10,
                RenderingBias = RenderingBias.Performance

            };
            border.Margin = new Thickness(0);
            border.Padding = new Thickness(0);
            grid.Children.Add(border);

            if (cover_element != null)
            {
                // Added after the border, so it draws above the blurred layer.
                grid.Children.Add(cover_element);
            }
            return grid;
        }

        /// <summary>
        /// 将结构体转为非托管指针
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="info"></param>
        /// <returns></returns>
        public static IntPtr GetStructIntptr<T>(T info)
        {
            // The caller owns the returned block and must release it with Marshal.FreeHGlobal; its
            // size comes from the value's marshaled layout.
            var intptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf<T>(info));
            System.Runtime.InteropServices.Marshal.StructureToPtr<T>(info, intptr, false);
            return intptr;
        }

        public static T IntptrToStruct<T>(IntPtr intptr)
        {
            // The pointer must address memory holding a marshaled T, such as a block from
            // GetStructIntptr.
            return (T)System.Runtime.InteropServices.Marshal.PtrToStructure(intptr, typeof(T));
        }


        public static string GetXiadanSecurity(Security security)
        {
            ASCIIEncoding AsciiEncoding = new ASCIIEncoding();
            // OldID is cast to a single byte, decoded as one ASCII character, and placed before
            // the code.
            byte[] btNumber = new Byte[] { (byte)security.Market.Info.OldID };
            return AsciiEncoding.GetString(btNumber) + security.Code.ToString();
        }
    }
}
