/*
 * Serves theme requests from the gateway. DealQueryMessage reads operation_resource_type and hands
 * the request to one handler per operation. Each handler re-reads the untyped data payload as its
 * own type, checks it, and calls IThemeDiyPluginServer. Calls that change themes or read their
 * colours run on the WPF Dispatcher, and the handler waits for each one before replying. Creating
 * a theme also derives its colours: the base colour is parsed, converted to HSB, spread by
 * CalcHsbs into ten triples and turned into colours by CalcColors, and then the theme is stored
 * and made current.
 */
using Weldalio.Context;
using Weldalio.UI;
using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Sdk
{
    public class WeldalioResources : GatewayBusindessBase
    {
        /// <summary>
        /// Not async itself: each branch returns a handler's task directly, and the synchronous
        /// rejects are wrapped with Task.FromResult.
        /// </summary>
        public override Task<string> DealQueryMessage(int nClientId, GatewayMessage msg)
        {
            var model = msg.DeserializeTo<WeldalioResourceModel>(JsonOptions);
            if (model == null || model.ResourceoOperationType == null)
                return Task.FromResult(ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, $"request message is bad"));
            switch (model.ResourceoOperationType)
            {
                case OperationResouceType.QueryTheme:
                    return this.HandleQueryTheme(msg, model);
                case OperationResouceType.SetCurrentTheme:
                    return this.HandleSetCurrentTheme(msg, model);
                case OperationResouceType.CreateDiyTheme:
                    return this.HandleCreateDiyTheme(msg, model);
                case OperationResouceType.UpdateDiyTheme:
                    return this.HandleUpdateDiyTheme(msg, model);
                case OperationResouceType.DeleteDiyTheme:
                    return this.HandleDeleteDiyTheme(msg, model);
                case OperationResouceType.ClearDiyTheme:
                    return this.HandleClearDiyTheme(msg);
                case OperationResouceType.QueryDiyThemeColors:
                    return this.QuerDiyThemeColors(msg, model);
                default:
                    return Task.FromResult(ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, $"{model.ResourceoOperationType} is not exist"));
            }
        }

        private Task<string> HandleQueryTheme(GatewayMessage msg, WeldalioResourceModel model)
        {
            // The theme list is read on the calling thread, unlike the operations below that
            // change themes.
            var list = ContextServiceLocator.Get<IThemeDiyPluginServer>().QuerThemes();
            // The current theme is the listed one whose UniqueName equals UI.Theme.LastThemeName;
            // if none matches, current_theme is serialized as null.
            var cur = list.FirstOrDefault(cs => cs.UniqueName == UI.Theme.LastThemeName);

            var theme = new WeldalioTheme
            {
                Themes = list,
                CurrentTheme = cur
            };

            return Task.FromResult(JsonSerializer.Serialize(new ResponseGatewayMessage()
            {
                Cmd = msg.Cmd,
                ContextId = msg.ContextId,
                Content = new WeldalioResourceModel
                {
                    ResourceoOperationType = model.ResourceoOperationType,
                    Data = theme
                }
            }, JsonOptions));
        }

        private Task<string> HandleSetCurrentTheme(GatewayMessage msg, WeldalioResourceModel model)
        {
            // Data is untyped, so it is re-read as a ThemeItem; only unique_name is required.
            var data = model.DeserializeTo<ThemeItem>(JsonOptions);
            if (data == null || string.IsNullOrEmpty(data.UniqueName))
            {
                return Task.FromResult(ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, "Theme unique_name is required"));
            }
            // Invoke blocks this thread until the dispatcher has run the switch, so the success
            // reply is sent only after SetCurrentTheme returns; nothing it returns is checked.
            Application.Current.Dispatcher.Invoke(() =>
            {
                ContextServiceLocator.Get<IThemeDiyPluginServer>().SetCurrentTheme(data.UniqueName);
            });
            return Task.FromResult(ResponseGatewayMessage.SuccessResponse(msg.Cmd, msg.ContextId));
        }

        private async Task<string> HandleCreateDiyTheme(GatewayMessage msg, WeldalioResourceModel model)
        {
            var data = model.DeserializeTo<DiyTheme>(JsonOptions);
            var iServer = ContextServiceLocator.Get<IThemeDiyPluginServer>();
            if (data == null)
                return ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, "diyTheme is bad");
            Color color;
            // Any failure in parsing base_color, of whatever kind, becomes a bad response;
            // ColorConverter takes WPF colour strings such as named colours and hex forms.
            try { color = (Color)(ColorConverter.ConvertFromString(data.BaseColor)); } catch { return ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, "base_color is bad"); }
            if (iServer.IsOverMaxCount())
                return ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, $"自定义主题个数已达到上限{iServer.MaxCount}个");

            // The colour spread is computed on the calling thread; only the store and the theme
            // switch below need the dispatcher.
            var baseHSB = Weldalio.Common.CalcBrushControl.rgb2hsb(color.R, color.G, color.B);
            // The call uses ten levels with IsOpposite set, so across the list saturation falls
            // while brightness rises (see CalcHsbs).
            var lstHSB = CalcHsbs(baseHSB, 10, true, data.ThemeStyle);
            var caleDicColors = Weldalio.Common.CalcBrushControl.CalcColors(lstHSB, new int[] { color.R, color.G, color.B });
            var result = await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // ColorData is set on the same object that is passed to CreateTheme, and that
                // object, colours included, is echoed in the success reply.
                data.ColorData = caleDicColors;
                if (iServer.CreateTheme(data))
                {
                    // The new theme becomes current only when CreateTheme reports success; its
                    // name is taken from data.TargetTheme.
                    iServer.SetCurrentTheme(data.TargetTheme.UniqueName);
                    return true;
                }
                return false;
            });
            return result ? JsonSerializer.Serialize(new ResponseGatewayMessage()
            {
                Cmd = msg.Cmd,
                ContextId = msg.ContextId,
                Content = new WeldalioResourceModel
                {
                    ResourceoOperationType = model.ResourceoOperationType,
                    Data = data
                }
            }, JsonOptions) : ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, "failed");
        }

        private async Task<string> HandleUpdateDiyTheme(GatewayMessage msg, WeldalioResourceModel model)
        {
            var data = model.DeserializeTo<DiyTheme>(JsonOptions);
            // Update needs a target with a non-blank unique_name; a false result from UpdateTheme
            // is reported as the theme not existing.
            if (data == null || data.TargetTheme == null || string.IsNullOrWhiteSpace(data.TargetTheme.UniqueName))
            {
                return ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, "DiyTheme is bad");
            }
            var result = await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                return ContextServiceLocator.Get<IThemeDiyPluginServer>().UpdateTheme(data);
            });
            if (result)
            {
                return ResponseGatewayMessage.SuccessResponse(msg.Cmd, msg.ContextId);
            }
            return ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, $"UniqueName:{data.TargetTheme.UniqueName} 需要更新的主题不存在");
        }

        private async Task<string> HandleDeleteDiyTheme(GatewayMessage msg, WeldalioResourceModel model)
        {
            var data = model.DeserializeTo<DiyTheme>(JsonOptions);
            if (data == null)
            {
                return ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, "DiyTheme is bad");
            }
            if (data.TargetTheme == null || string.IsNullOrEmpty(data.TargetTheme.UniqueName))
            {
                return ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, "Theme unique_name is required");
            }
            // System themes are refused before any dispatcher work, so DeleteTheme is only asked
            // about other themes.
            if (UI.Theme.IsSystemTheme(data.TargetTheme.UniqueName))
            {
                return ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, "不支持删除系统主题");
            }
            var result = await Application.Current.Dispatcher.InvokeAsync(() =>
              {
                  return ContextServiceLocator.Get<IThemeDiyPluginServer>().DeleteTheme(data);
              });
            if (result)
            {
                return ResponseGatewayMessage.SuccessResponse(msg.Cmd, msg.ContextId);
            }
            return ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, $"需要删除的主题不存在");
        }

        private async Task<string> HandleClearDiyTheme(GatewayMessage msg)
        {
            var result = await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // A false result from ClearTheme gets the same not-found message as delete.
                return ContextServiceLocator.Get<IThemeDiyPluginServer>().ClearTheme();
            });
            if (result)
            {
                return ResponseGatewayMessage.SuccessResponse(msg.Cmd, msg.ContextId);
            }
            return ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, $"需要删除的主题不存在");
        }

        private async Task<string> QuerDiyThemeColors(GatewayMessage msg, WeldalioResourceModel model)
        {
            var data = model.DeserializeTo<DiyTheme>(JsonOptions);
            // Only TargetTheme is required here; its UniqueName is not checked for blank, unlike
            // in update and delete.
            if (data == null || data.TargetTheme == null)
            {
                return ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, "DiyTheme is bad");
            }
            if (UI.Theme.IsSystemTheme(data.TargetTheme.UniqueName))
            {
                return ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, "不支持获取系统主题配置");
            }
            var response = new ResponseGatewayMessage()
            {
                Cmd = msg.Cmd,
                ContextId = msg.ContextId
            };
            var result = await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                return ContextServiceLocator.Get<IThemeDiyPluginServer>().QuerThemeColors(data);
            });
            // On success the same data object is echoed, as it stands after QuerThemeColors has
            // run on the dispatcher.
            if (result)
            {
                response.Content = new WeldalioResourceModel
                {
                    ResourceoOperationType = model.ResourceoOperationType,
                    Data = data
                };
                return JsonSerializer.Serialize(response, JsonOptions);
            }
            return ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, "主题不存在");
        }

        /// <summary>
        /// Builds Level HSB triples that all share the base hue. The second and third base
        /// components each grow into an ascending ladder of values spaced 1/Level apart within 0 to
        /// 1, and the first Level entries of each ladder are used.
        /// </summary>
        private System.Collections.Generic.List<System.Collections.Generic.List<float>> CalcHsbs(float[] BaseHSB, int Level, bool IsOpposite, ThemeStyles style)
        {
            float step = 1.0f / (Level);
            var hs = new System.Collections.Generic.List<float>();



            float temp = BaseHSB[1];
            // The first loop walks up from the base, inclusive, while the value stays at or below
            // 1, and the second loop prepends values below the base, so the list stays ascending.
            // For example, with Level 10 and base 0.35 this gives about 0.05, 0.15, …, 0.95, which
            // is ten values.
            while (temp <= 1)
            {
                hs.Add(temp);
                temp += step;
            }
            temp = BaseHSB[1] - step;
            while (temp >= 0)
            {
                hs.Insert(0, temp);
                temp -= step;
            }
            var bs = new System.Collections.Generic.List<float>();


            temp = BaseHSB[2];
            while (temp <= 1)
            {
                bs.Add(temp);
                temp += step;
            }
            temp = BaseHSB[2] - step;
            while (temp >= 0)
            {
                bs.Insert(0, temp);
                temp -= step;
            }
            // middle is 1/Level², which is 0.01 for Level 10. The first Level/2 brightness entries
            // (five for Level 10) are each raised by 0.06 when that keeps them at or below 1; for
            // example, 0.05 becomes 0.11.
            var middle = 1f / (Level * Level);
            for (var i = 0; i < Level; i++)
            {
                if (bs[i] + middle * 6 <= 1 && i < Level / 2)
                {
                    bs[i] += middle * 6;
                }
            }
            // White style overwrites the five highest-index brightness entries with fixed values
            // from 0.91 to 0.96, which needs Level to be at least 5.
            if (style == ThemeStyles.White)
            {
                bs[Level - 5] = 0.91f;
                bs[Level - 4] = 0.93f;
                bs[Level - 3] = 0.94f;
                bs[Level - 2] = 0.95f;
                bs[Level - 1] = 0.96f;
            }
            var hsbs = new System.Collections.Generic.List<System.Collections.Generic.List<float>>();

            for (var i = 0; i < Level; i++)
            {
                // With IsOpposite the saturation index runs backwards. For Level 10, entry 0 pairs
                // hs[9] with bs[0] and entry 9 pairs hs[0] with bs[9].
                var hsb = new System.Collections.Generic.List<float>() { BaseHSB[0], IsOpposite ? hs[Level - i - 1] : hs[i], bs[i] };
                hsbs.Add(hsb);
            }
            // For White style the list is reversed, so the fixed bright entries come first.
            if (style == ThemeStyles.White) { hsbs.Reverse(); }
            return hsbs;
        }
    }

    public class WeldalioResourceModel : IGatewayData
    {
        /// <summary>
        /// Nullable, so an absent operation type can be told apart and rejected.
        /// </summary>
        [JsonPropertyName("operation_resource_type")]
        public OperationResouceType? ResourceoOperationType { get; set; }
        /// <summary>
        /// Untyped payload: requests carry operation-specific JSON here, which handlers re-read
        /// with DeserializeTo, and replies put their result object (WeldalioTheme or DiyTheme) back
        /// in.
        /// </summary>
        [JsonPropertyName("data")]
        public object Data { get; set; }
    }

    public class WeldalioTheme
    {
        [JsonPropertyName("current_theme")]
        public ThemeItem CurrentTheme { get; set; }
        [JsonPropertyName("themes")]
        public System.Collections.Generic.List<ThemeItem> Themes { get; set; } = new System.Collections.Generic.List<Context.ThemeItem>();
    }
}
