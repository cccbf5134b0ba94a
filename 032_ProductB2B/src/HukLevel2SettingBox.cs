/*
 * Builds rows for a permission settings box. Each row shows Yes or No text from resource keys,
 * based on whether the current token's AuthPassport passes IsHongkongLevel2 or IsUSARealtimeVip.
 * Each row is a DockPanel holding a left-indented label followed by its value. The second row can
 * also carry an underlined link when its check fails and the UsaQuestionnaire config is on.
 * Clicking that link opens a local HTML page in a popup browser window with a fixed set of
 * dispatch types.
 */
using Weldalio;
using Weldalio.Core.Auth.V1;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Sdk.WebIntegration;

namespace Product.B2B
{
    internal class HukLevel2SettingBox : Border
    {
        private DockPanel MakeHkPanel()
        {
            // LastChildFill is off so the value text keeps its natural width instead of stretching
            // across the rest of the row; the 60 top margin is larger than the 20 used by
            // MakeUsaPanel.
            DockPanel container = new DockPanel
            {
                LastChildFill = false,
                Margin = new Thickness(0, 60, 0, 0)
            };

            TextBlock labelTextBlock = new TextBlock
            {
                Margin = new Thickness(70, 0, 0, 0),
            };
            TextBlockExtension.SetTextKey(labelTextBlock, "Product.HukLevel2SettingBox.HasHkPermission");

            TextBlock valueTextBlock = new TextBlock
            {
                Margin = new Thickness(2, 0, 0, 0),
            };
            // The passport is read only here, while the panel is built, so the Yes or No text
            // stays as it was even if permissions change while the panel exists.
            if (NewProtocol.CurrentToken.AuthPassport.IsHongkongLevel2())
            {
                TextBlockExtension.SetTextKey(valueTextBlock, "Product.HukLevel2SettingBox.Yes");
            }
            else
            {
                TextBlockExtension.SetTextKey(valueTextBlock, "Product.HukLevel2SettingBox.No");
            }

            DockPanelExtension.AddChild(container, labelTextBlock);
            DockPanelExtension.AddChild(container, valueTextBlock);
            return container;
        }

        private DockPanel MakeUsaPanel()
        {
            DockPanel container = new DockPanel
            {
                LastChildFill = false,
                Margin = new Thickness(0, 20, 0, 0)
            };

            TextBlock labelTextBlock = new TextBlock
            {
                Margin = new Thickness(70, 0, 0, 0),
            };
            TextBlockExtension.SetTextKey(labelTextBlock, "Product.HukLevel2SettingBox.HasUsaPermission");

            TextBlock valueTextBlock = new TextBlock
            {
                Margin = new Thickness(2, 0, 0, 0)
            };
            if (NewProtocol.CurrentToken.AuthPassport.IsUSARealtimeVip())
            {
                TextBlockExtension.SetTextKey(valueTextBlock, "Product.HukLevel2SettingBox.Yes");
            }
            else
            {
                TextBlockExtension.SetTextKey(valueTextBlock, "Product.HukLevel2SettingBox.No");

                // The link is offered only when the passport check fails and the questionnaire
                // config is enabled; users who already have the permission never see it.
                if (Helpers.GetSpecialConfig(Functions.UsaQuestionnaire, true))
                {
                    TextBlock goToApply = new TextBlock
                    {
                        Margin = new Thickness(0, 0, 50, 0),
                    };

                    TextBlockExtension.SetTextKey(goToApply, "Product.HukLevel2SettingBox.GoToApply");
                    TextBlockExtension.SetForegroundKey(goToApply, "Brush.L3");
                    goToApply.TextDecorations = TextDecorations.Underline;
                    goToApply.MouseLeftButtonDown += OpenBlock_MouseLeftButtonDown;

                    // The link is added before the label and value so that, with DockPanel laying
                    // children out in order, it takes the right edge first and the others fit into
                    // the space left.
                    DockPanelExtension.AddChild(container, goToApply, Dock.Right);
                }
            }

            DockPanelExtension.AddChild(container, labelTextBlock);
            DockPanelExtension.AddChild(container, valueTextBlock);
            return container;
        }

        #region rtk调研
        /// <summary>
        /// Dispatch types handed to the popup browser for the questionnaire page; the same array
        /// instance is reused on every click.
        /// </summary>
        private DispatchType[] QuestionnaireDispatches { get; } = { DispatchType.HttpResourceRequestHandler, DispatchType.HandleBeforeDownload, DispatchType.LifeSpanHandle };

        private void OpenBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The page is resolved from the product resource folder; if the path is empty or the
            // file is missing, the click opens nothing.
            string html_file_path = Utility.Instance.GetPath("ProductRes/html/HukLevel2Questionnaire/index.html");
            if (!string.IsNullOrEmpty(html_file_path) && File.Exists(html_file_path))
            {
                Utility.Instance.ShowNormalCefPopupWindow(html_file_path, QuestionnaireDispatches, 950, 700);
            }
            // The event is marked handled whether or not the popup opened, so the mouse press does
            // not bubble further up the visual tree.
            e.Handled = true;
        }
        #endregion
    }
}
