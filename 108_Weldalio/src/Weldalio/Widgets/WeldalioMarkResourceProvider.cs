/*
 * Translates mark values into UI resource key strings. Color and number marks map to DrawingImage
 * keys through two tables filled by index from MarkManager's valid mark lists, with reverse
 * lookups by key. The other methods map fixed strings and flags to brush, icon, header and menu
 * keys. The tables are built when an instance is constructed, so MarkManager must by then list at
 * least six color marks and nine number marks, or the indexing throws.
 */
using System.Collections.Generic;
using System.Linq;
using Weldalio.Context;
using Weldalio.Sdk;
using PrefabComponent.Business;
namespace Weldalio.Widgets
{
    /// <summary>
    /// 标注资源提供者
    /// </summary>
    internal class WeldalioMarkResourceProvider : IMarkResourceProvider
    {
        /// <summary>
        /// Position decides the image: entry 0 maps to Red, 1 to Orange, and so on, and lookups
        /// depend on ColorMark equality.
        /// </summary>
        private Dictionary<ColorMark, string> _colorMarkImageDict = new Dictionary<ColorMark, string>()
        {
            {WeldalioContextHelper.MarkManager.ValidateColorMarks[0],"DrawingImage.Red"},
            {WeldalioContextHelper.MarkManager.ValidateColorMarks[1],"DrawingImage.Orange"},
            {WeldalioContextHelper.MarkManager.ValidateColorMarks[2],"DrawingImage.Pink"},
            {WeldalioContextHelper.MarkManager.ValidateColorMarks[3],"DrawingImage.Blue"},
            {WeldalioContextHelper.MarkManager.ValidateColorMarks[4],"DrawingImage.Green"},
            {WeldalioContextHelper.MarkManager.ValidateColorMarks[5],"DrawingImage.Purple"}
        };

        private Dictionary<NumberMark, string> _numberMarkImageDict = new Dictionary<NumberMark, string>()
        {
            {WeldalioContextHelper.MarkManager.ValidateNumberMarks[0],"DrawingImage.Marker1"},
            {WeldalioContextHelper.MarkManager.ValidateNumberMarks[1],"DrawingImage.Marker2"},
            {WeldalioContextHelper.MarkManager.ValidateNumberMarks[2],"DrawingImage.Marker3"},
            {WeldalioContextHelper.MarkManager.ValidateNumberMarks[3],"DrawingImage.Marker4"},
            {WeldalioContextHelper.MarkManager.ValidateNumberMarks[4],"DrawingImage.Marker5"},
            {WeldalioContextHelper.MarkManager.ValidateNumberMarks[5],"DrawingImage.Marker6"},
            {WeldalioContextHelper.MarkManager.ValidateNumberMarks[6],"DrawingImage.Marker7"},
            {WeldalioContextHelper.MarkManager.ValidateNumberMarks[7],"DrawingImage.Marker8"},
            {WeldalioContextHelper.MarkManager.ValidateNumberMarks[8],"DrawingImage.Marker9"}
        };

        /// <summary>
        /// A null mark gives the invalid-marker key, while a non-null mark missing from the table
        /// gives null.
        /// </summary>
        public string GetNumberMarkImage(NumberMark numberMark)
        {
            string invalidKey = "DrawingImage.InvalidNumberMarker";

            if (numberMark == null)
            {
                return invalidKey;
            }

            _numberMarkImageDict.TryGetValue(numberMark, out var colorMarkBrush);

            return colorMarkBrush;
        }

        public NumberMark GetNumberMark(string numberImageKey)
        {
            // Linear search by value; an unknown key yields the default pair, whose Key is null.
            var numberMark = _numberMarkImageDict.FirstOrDefault(item => item.Value == numberImageKey).Key;

            return numberMark;
        }

        /// <summary>
        /// Builds the key from the number without using the table, so 3 gives
        /// "DrawingImage.Marker3" and only -1 gets the invalid key.
        /// </summary>
        public string GetNumberMarkImage(int numberMark)
        {
            if (numberMark == -1)
            {
                return "DrawingImage.InvalidNumberMarker";
            }

            return $"DrawingImage.Marker{numberMark}";
        }

        public string GetColorMarkBrushKey(string colorResource)
        {
            // "-1" selects the gray brush, and any other string is returned unchanged as the
            // resource key; a null argument throws on Equals.
            if (colorResource.Equals("-1"))
            {
                return "Brush.Gray7";
            }

            return colorResource;
        }

        public ColorMark GetColorMark(string key)
        {
            // An unmatched key returns the default pair's Key, which is null.
            return _colorMarkImageDict.FirstOrDefault(item => item.Value == key).Key;
        }

        public string GetColorMarkImageKey(ColorMark colorResource)
        {
            string invalidKey = "DrawingImage.InvalidColorMarker";

            if (colorResource == null)
            {
                return invalidKey;
            }

            // A non-null mark missing from the table leaves the result null.
            _colorMarkImageDict.TryGetValue(colorResource, out var colorMarkBrush);

            return colorMarkBrush;
        }

        public string GetColorMarkPathKey(bool isvalid)
        {
            // True returns the "InValid" drawing key and false returns the "Valid" one.
            if (isvalid)
                return "DrawingGroup.InValidColorMark";
            else
                return "DrawingGroup.ValidColorMark";
        }

        public string GetVisibleIcon(bool IsVisible)
        {
            // False maps to the Visible icon and true to the Hide icon.
            if (IsVisible == false)
            {
                return "Drawline.Tool.Visible";
            }
            else return "Drawline.Tool.Hide";
        }

        public string GetColumnHeader(string ColumnHeaderKey)
        {
            // The five known header keys come back unchanged, and any other key gives an empty
            // string.
            switch (ColumnHeaderKey)
            {
                case "MarkManagerment.Code":
                    return "MarkManagerment.Code";
                case "MarkManagerment.Name":
                    return "MarkManagerment.Name";
                case "MarkManagerment.ColorMark":
                    return "MarkManagerment.ColorMark";
                case "MarkManagerment.NumberMark":
                    return "MarkManagerment.NumberMark";
                case "MarkManagerment.TextMark":
                    return "MarkManagerment.TextMark";
                default:
                    return string.Empty;
            }
        }

        public string GetMenuTextKey(string menuItemKey)
        {
            string ret = string.Empty;
            // Maps each menu item key to its SecurityGrid text key, and an unknown item gives an
            // empty string.
            switch (menuItemKey)
            {
                case "StickyNoteItemKey":
                    ret = "SecurityGrid.MarkText";
                    break;
                case "NumberCheckSettingItemKey":
                    ret = "SecurityGrid.Number";
                    break;
                case "ColorCheckSettingItemKey":
                    ret = "SecurityGrid.Color";
                    break;
                case "CancleAllMarkItemKey":
                    ret = "SecurityGrid.CancelMark";
                    break;
                case "MarkManagementItemKey":
                    ret = "SecurityGrid.ManagerMark";
                    break;
                default:
                    return string.Empty;
            }
            return ret;
        }
    }
}
