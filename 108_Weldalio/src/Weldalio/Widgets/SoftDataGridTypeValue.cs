/*
 * Turns one grid cell's data object into display text and a theme brush key, both chosen by the
 * object's value format and color mode. ToString returns the text, and SoftDataGridColorConvert
 * reads the brush key.
 */
using System.Windows.Markup;
using System.Windows.Media.Animation;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.Table.BaseModel;
using Weldalio.Table;
using FieldValueColor = Weldalio.Sdk.ModuleModel.FieldValueColor;
using FieldValueFormat = Weldalio.Sdk.ModuleModel.FieldValueFormat;

namespace Weldalio.Widgets
{
    internal class SoftDataGridTypeValue
    {
        public string m_value;
        public string foreground_key;

        public SoftDataGridTypeValue(SoftDataGridDataObject obj)
        {
            // Default text, kept when the format matches none of the cases below.
            m_value = "--";
            switch (obj.fieldValueFormat)
            {
                case FieldValueFormat.None:
                    if (!string.IsNullOrEmpty(obj.DataObj.ToString()))
                    {
                        m_value = obj.DataObj.ToString();
                    }
                    else if (obj.DataObj.ToString() == "")
                    {
                        m_value = "--";
                    }
                    break;
                case FieldValueFormat.Value_100:
                    var raw = @obj.DataObj.ToString();
                    // Empty input shows "--". Otherwise the number is parsed with the current
                    // culture and shown with two decimals, so "3.1" becomes "3.10%", while any
                    // value that rounds to "0.00" shows "--". Text that is not a number makes
                    // double.Parse throw.
                    var temp1 = raw == "" ? "" : double.Parse(raw).ToString("F2");
                    if (temp1 == "")
                    {
                        m_value = "--";
                    }
                    else
                    {
                        m_value = temp1 == "0.00" ? "--" : temp1 + '%';
                    }
                    break;
                case FieldValueFormat.Per_100:
                    var temp = @obj.DataObj.ToString();
                    if (temp == "")
                    {
                        m_value = "--";
                    }
                    else
                    {
                        // Signed display: 2.5 gives "+2.50%", -1.2 gives "-1.20%" and exact zero
                        // gives "0.00%"; a tiny positive value such as 0.001 gives "+0.00%".
                        var number = double.Parse(temp);
                        if (number == 0d)
                        {
                            m_value = "0.00%";
                        }
                        else if (number > 0d)
                        {
                            m_value = '+' + number.ToString("F2") + '%';
                        }
                        else
                        {
                            m_value = number.ToString("F2") + '%';
                        }
                    }
                    break;
            }

            // Color modes not listed below leave foreground_key null.
            switch (obj.fieldValueColor)
            {
                case FieldValueColor.Default:
                    foreground_key = BrushKeys.DataFieldValue;
                    break;
                case FieldValueColor.Fixed_General:
                    foreground_key = BrushKeys.C2;
                    break;
                case FieldValueColor.GeneralMark:
                    var data = obj.DataObj.ToString();
                    if (data == "") foreground_key = BrushKeys.DataFieldValue;
                    else
                    {
                        var number = double.Parse(data);
                        // Zero and NaN count as unchanged, positive values as rise and negative
                        // values as fall; empty text falls back to the default field color.
                        if (number == 0d || double.IsNaN(number)) foreground_key = BrushKeys.DataUnchanged;
                        else foreground_key = number > 0 ? BrushKeys.DataRise : BrushKeys.DataFall;
                    }
                    break;
                default:
                    break;

            }
        }

        public override string ToString()
        {
            return m_value.ToString();
        }
    }
}
