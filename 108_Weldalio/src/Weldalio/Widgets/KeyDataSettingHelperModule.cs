/*
 * Pairs a CheckBoxPanel body with a TextBlock header, each created on first access and then
 * reused. Setting HasChecked stores the flag, switches the header text between two resource keys
 * and passes the flag on to the panel, keeping the header and panel in step.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.Common;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets.NewFieldGrid;
using BoxPanelShowViewBase = Weldalio.Widgets.NewFieldGrid.BoxPanelShowViewBase;
using IHasCheckedSettable = Weldalio.Widgets.NewFieldGrid.IHasCheckedSettable;

namespace Weldalio.Widgets
{
    public class KeyDataSettingHelperModule : BoxPanelShowViewBase, IHasCheckedSettable
    {
        UIElement gridview;
        UIElement headerLayout;
        bool hascheck = false;

        public override UIElement GridView
        {
            get
            {
                if (gridview == null)
                {
                    gridview = new CheckBoxPanel();
                }
                return gridview;
            }
        }

        public override UIElement HeaderLayout
        {
            get
            {
                if (headerLayout == null)
                {
                    headerLayout = new TextBlock();
                }
                return headerLayout;
            }
        }

        public bool HasChecked
        {
            get => hascheck;
            // The header text is set only on assignment, so before the first assignment the header
            // has no text even though the flag starts false.
            set
            {
                hascheck = value;
                (HeaderLayout as TextBlock).set_ui_text(hascheck ? "GridFieldView.HasChecked" : "GridFieldView.HasNotChecked");
                (GridView as CheckBoxPanel).HasChecked = hascheck;
            }
        }

        /// <summary>
        /// Reading HeaderLayout here creates the header early so it gets the big font key and an
        /// 8-unit left margin.
        /// </summary>
        public KeyDataSettingHelperModule()
        {
            (HeaderLayout as TextBlock).SetFontSizeKey(FontKeys.Big);
            (HeaderLayout as TextBlock).Margin = new Thickness(8, 0, 0, 0);
        }
    }
}
