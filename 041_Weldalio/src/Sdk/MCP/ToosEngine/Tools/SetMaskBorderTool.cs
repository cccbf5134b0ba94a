/*
 * Adds or removes a pulsing highlight frame over a UI component looked up by instance id.
 * SetMaskBorderTool.ExecuteAsync parses and validates the JSON arguments. ExecuteOnUIThreadAsync
 * then, on the dispatcher, resolves IMcpComponent through McpBridge, finds the instance, requires
 * it to be a UIElement, locates an AdornerLayer among its ancestors, and adds or removes a
 * MaskBorderAdorner. The adorner draws a 1-unit border and four inward gradient bands whose start
 * alpha rises and falls on a 20 ms DispatcherTimer. Its Loaded and Unloaded handlers stop and
 * restart that timer, and when autoRemove is set a left click removes it. The public static
 * defaults are shared by the tool and the adorner.
 */
using Weldalio.Context.Interface.MCP;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Newtonsoft.Json.Linq;
using Weldalio.Sdk.MCP;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    /// <summary>
    /// SetMaskBorderTool：为指定组件添加/删除遮罩效果
    /// 
    /// 参数：
    /// - instanceId: 组件实例ID（必填）
    /// - action: 操作类型 add/delete（必填）
    /// - color: 遮罩色（可选，默认 #997E27FF）
    /// - autoRemove: 是否可点击移除（可选，默认true）
    /// </summary>
    public class SetMaskBorderTool : AgentFunctionToolBase
    {
        public override string ToolName => "setMaskBorder";

        // 默认配置
        public static readonly string DefaultBorderColorHex = "#FF5174F3";
        /// <summary>
        /// These are #AARRGGBB strings parsed with ColorConverter. The gradient start colour's
        /// alpha is replaced by the animated alpha at render time, so only its RGB matters there.
        /// The end colour is used as given.
        /// </summary>
        public static readonly string DefaultGradientStartColorHex = "#997E27FF";
        public static readonly string DefaultGradientEndColorHex = "#007E27FF";
        /// <summary>
        /// Band depth in device-independent units. OnRender clamps it to half of the element's
        /// width and height.
        /// </summary>
        public static readonly double DefaultGradientWidth = 20;

        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            LoggerAi.Step($"setMaskBorder 入口 [toolId: {toolId}]");

            try
            {
                // 解析参数
                string instanceId = input["instanceId"]?.ToString()?.Trim();
                // Input is indexed without a null check, so a null input throws here and is caught
                // below. The action is lowercased, so "ADD" is accepted as "add".
                string action = input["action"]?.ToString()?.Trim()?.ToLower();
                string color = input["color"]?.ToString()?.Trim();
                // A missing autoRemove defaults to true. A value that cannot convert to bool
                // throws and ends in the catch below.
                bool autoRemove = input["autoRemove"]?.ToObject<bool>() ?? true;

                if (string.IsNullOrEmpty(instanceId))
                {
                    LoggerAi.Error($"instanceId 不能为空 [toolId: {toolId}]");
                    return CreateErrorResponse(toolId, "参数不完整，缺少必填参数: instanceId");
                }

                if (string.IsNullOrEmpty(action))
                {
                    LoggerAi.Error($"action 不能为空 [toolId: {toolId}]");
                    return CreateErrorResponse(toolId, "参数不完整，缺少必填参数: action");
                }

                // Compared after trimming and lowercasing, so only "add" or "delete" in any case
                // reaches the UI step.
                if (action != "add" && action != "delete")
                {
                    LoggerAi.Error($"无效的 action: {action} [toolId: {toolId}]");
                    return CreateErrorResponse(toolId, $"无效的 action: {action}，有效值: add, delete");
                }

                // The color argument is not validated here. Values that cannot be resolved fall
                // back to the default inside ParseGradientStartColor.
                LoggerAi.Info($"[setMaskBorder] [toolId: {toolId}] instanceId={instanceId}, action={action}, color={color}, autoRemove={autoRemove}");

                // 调用 IMcpComponent 执行操作
                return await ExecuteOnUIThreadAsync(instanceId, action, color, autoRemove, toolId);
            }
            catch (Exception ex)
            {
                // This only sees failures raised before the dispatcher callback runs. Errors on
                // the UI thread are answered from inside the callback.
                LoggerAi.Error($"setMaskBorder 执行异常 [toolId: {toolId}]: {ex.Message}");
                return CreateErrorResponse(toolId, $"执行异常: {ex.Message}");
            }
        }

        /// <summary>
        /// 在 UI 线程执行遮罩操作
        /// </summary>
        private Task<JObject> ExecuteOnUIThreadAsync(string instanceId, string action, string color, bool autoRemove, string toolId)
        {
            // Continuations run asynchronously, so SetResult on the UI thread does not resume the
            // awaiting caller inline. The task has no timeout and completes only when the queued
            // callback runs.
            var tcs = new TaskCompletionSource<JObject>(TaskCreationOptions.RunContinuationsAsynchronously);

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // 通过 McpBridge 获取组件服务
                    if (!McpBridge.TryResolve<IMcpComponent>(out var component))
                    {
                        // Each failure branch sets the result once and returns, so the task is
                        // never completed twice.
                        LoggerAi.Error($"IMcpComponent 服务不可用 [toolId: {toolId}]");
                        tcs.SetResult(CreateErrorResponse(toolId, "组件服务不可用"));
                        return;
                    }

                    // 查找组件实例
                    var instance = component.GetInstanceById(instanceId);
                    // No instance has this id, so nothing is changed.
                    if (instance == null)
                    {
                        LoggerAi.Error($"未找到组件实例: {instanceId} [toolId: {toolId}]");
                        tcs.SetResult(CreateErrorResponse(toolId, $"未找到组件实例: {instanceId}"));
                        return;
                    }

                    // 将实例转换为 UIElement
                    var uiElement = instance as UIElement;
                    // The `as` cast yields null for any instance that is not a UIElement, for
                    // example a non-visual object.
                    if (uiElement == null)
                    {
                        LoggerAi.Error($"组件实例不是 UIElement: {instanceId} [toolId: {toolId}]");
                        tcs.SetResult(CreateErrorResponse(toolId, "组件实例不支持遮罩操作"));
                        return;
                    }

                    // 查找 AdornerLayer
                    var adornerLayer = FindAdornerLayer(uiElement);

                    // Null when no ancestor exposes an adorner layer, as happens for an element
                    // that is not yet in a window's visual tree.
                    if (adornerLayer == null)
                    {
                        LoggerAi.Error($"无法找到 AdornerLayer: {instanceId} [toolId: {toolId}]");
                        tcs.SetResult(CreateErrorResponse(toolId, "无法找到装饰层"));
                        return;
                    }

                    // 查找现有的遮罩
                    var existingMask = FindExistingMask(adornerLayer, uiElement);

                    // existingMask is looked up before branching, which makes both add and delete
                    // idempotent. A repeated add keeps the first mask and its colour.
                    if (action == "add")
                    {
                        // 如果已有遮罩，跳过添加
                        if (existingMask != null)
                        {
                            // The colour and autoRemove of this call are ignored because the
                            // existing mask is left unchanged.
                            LoggerAi.Info($"遮罩已存在，跳过添加: {instanceId} [toolId: {toolId}]");
                            tcs.SetResult(new JObject
                            {
                                ["tool_id"] = toolId,
                                ["toolName"] = ToolName,
                                ["success"] = true,
                                ["data"] = new JObject
                                {
                                    ["message"] = "遮罩已存在",
                                    ["instanceId"] = instanceId
                                }
                            });
                            return;
                        }

                        // 获取组件尺寸
                        double width = uiElement.RenderSize.Width;
                        double height = uiElement.RenderSize.Height;

                        // RenderSize is zero for an element that has not been laid out yet, so
                        // there would be nothing to frame.
                        if (width <= 0 || height <= 0)
                        {
                            LoggerAi.Error($"组件尺寸无效: {width}x{height} [toolId: {toolId}]");
                            tcs.SetResult(CreateErrorResponse(toolId, "组件尺寸无效"));
                            return;
                        }

                        // 解析遮罩色
                        Color gradientStartColor = ParseGradientStartColor(color);

                        // 创建遮罩装饰器
                        var maskAdorner = new MaskBorderAdorner(uiElement, gradientStartColor, autoRemove);

                        // 添加到装饰层
                        adornerLayer.Add(maskAdorner);

                        // The reported width and height are the size at add time. The adorner
                        // itself reads RenderSize on every render, so it follows later resizes.
                        LoggerAi.Info($"添加遮罩成功: {instanceId}, 尺寸: {width}x{height} [toolId: {toolId}]");
                        tcs.SetResult(new JObject
                        {
                            ["tool_id"] = toolId,
                            ["toolName"] = ToolName,
                            ["success"] = true,
                            ["data"] = new JObject
                            {
                                ["message"] = "遮罩添加成功",
                                ["instanceId"] = instanceId,
                                ["width"] = width,
                                ["height"] = height
                            }
                        });
                    }
                    else if (action == "delete")
                    {
                        // 如果没有遮罩，直接返回成功（幂等处理）
                        if (existingMask == null)
                        {
                            // Deleting when no mask is present counts as success, so repeated
                            // deletes are harmless.
                            LoggerAi.Info($"遮罩不存在，跳过删除: {instanceId} [toolId: {toolId}]");
                            tcs.SetResult(new JObject
                            {
                                ["tool_id"] = toolId,
                                ["toolName"] = ToolName,
                                ["success"] = true,
                                ["data"] = new JObject
                                {
                                    ["message"] = "遮罩不存在",
                                    ["instanceId"] = instanceId
                                }
                            });
                            return;
                        }

                        // 停止动画定时器
                        existingMask.StopAnimation();

                        // 从装饰层移除
                        adornerLayer.Remove(existingMask);

                        // The timer is stopped before removal, so no tick keeps invalidating an
                        // adorner that is no longer shown.
                        LoggerAi.Info($"删除遮罩成功: {instanceId} [toolId: {toolId}]");
                        tcs.SetResult(new JObject
                        {
                            ["tool_id"] = toolId,
                            ["toolName"] = ToolName,
                            ["success"] = true,
                            ["data"] = new JObject
                            {
                                ["message"] = "遮罩删除成功",
                                ["instanceId"] = instanceId
                            }
                        });
                    }
                }
                catch (Exception ex)
                {
                    // Failures on the UI thread, including bad casts or layer errors, become an
                    // error reply instead of leaving the task incomplete.
                    LoggerAi.Error($"setMaskBorder UI 线程异常 [toolId: {toolId}]: {ex.Message}");
                    tcs.SetResult(CreateErrorResponse(toolId, $"执行异常: {ex.Message}"));
                }
            }));

            // The caller awaits this task. It completes from whichever branch of the dispatcher
            // callback runs.
            return tcs.Task;
        }

        /// <summary>
        /// 查找真正的 AdornerLayer（从父元素向上遍历）
        /// </summary>
        private AdornerLayer FindAdornerLayer(UIElement element)
        {
            // 获取直接父元素
            UIElement parent = VisualTreeHelper.GetParent(element) as UIElement;

            // AdornerLayer.GetAdornerLayer already searches upward from the element it is given,
            // so the first iteration usually decides the result. The loop ends at the root or at
            // the first ancestor that is not a UIElement.
            while (parent != null)
            {
                var layer = AdornerLayer.GetAdornerLayer(parent);
                if (layer != null)
                {
                    return layer;
                }

                parent = VisualTreeHelper.GetParent(parent) as UIElement;
            }

            return null;
        }

        /// <summary>
        /// 查找组件上已有的遮罩
        /// </summary>
        private MaskBorderAdorner FindExistingMask(AdornerLayer layer, UIElement element)
        {
            // GetAdorners returns null when the element has no adorners on this layer.
            var adorners = layer.GetAdorners(element);

            if (adorners == null)
                return null;

            foreach (var adorner in adorners)
            {
                // Only the first MaskBorderAdorner is returned. Other adorner types on the same
                // element are skipped.
                if (adorner is MaskBorderAdorner mask)
                    return mask;
            }

            return null;
        }

        /// <summary>
        /// 创建错误响应
        /// </summary>
        private JObject CreateErrorResponse(string toolId, string message)
        {
            // Error replies include tool_id and toolName, matching the shape of this tool's
            // success replies.
            return new JObject
            {
                ["tool_id"] = toolId,
                ["toolName"] = ToolName,
                ["success"] = false,
                ["message"] = message
            };
        }

        /// <summary>
        /// 解析渐变起始色
        /// 支持格式：#FF5174F3, BorderColorLight, Color.BorderColorLight
        /// </summary>
        private Color ParseGradientStartColor(string colorStr)
        {
            // Resolution order is: empty gives the default; otherwise try the exact application
            // resource key, then "Color." plus the name, then ColorConverter text such as "Red" or
            // "#FF5174F3".
            if (string.IsNullOrEmpty(colorStr))
                return (Color)ColorConverter.ConvertFromString(DefaultGradientStartColorHex);

            try
            {
                // 检查是否是 WPF 资源名（如 BorderColorLight）- 只返回颜色，渐变起始色不需要透明度变体
                if (Application.Current.Resources.Contains(colorStr))
                {
                    // If the resource exists but is not a Color, for example a brush, the cast
                    // throws and the catch returns the default colour.
                    return (Color)Application.Current.Resources[colorStr];
                }

                // 检查是否是 Color.XXX 格式
                if (Application.Current.Resources.Contains("Color." + colorStr))
                {
                    return (Color)Application.Current.Resources["Color." + colorStr];
                }

                // 作为颜色字符串解析
                return (Color)ColorConverter.ConvertFromString(colorStr);
            }
            catch
            {
                // 如果解析失败，使用默认渐变起始色
                LoggerAi.Info($"无法解析颜色: {colorStr}，使用默认渐变起始色");
                // Any parse or cast failure falls back to the default start colour, so adding a
                // mask never fails because of the color argument.
                return (Color)ColorConverter.ConvertFromString(DefaultGradientStartColorHex);
            }
        }
    }

    /// <summary>
    /// 边框遮罩 Adorner
    /// 在组件上层绘制四周的半透明边框，支持点击移除
    /// </summary>
    public class MaskBorderAdorner : Adorner
    {
        /// <summary>
        /// Drawn fully opaque. Only its R, G and B are read in OnRender.
        /// </summary>
        private Color _borderColor;
        private Color _gradientStartColorBase;  // 渐变起始色的 RGB 部分
        private Color _gradientEndColor;
        private double _gradientWidth;
        private DispatcherTimer _animationTimer;
        /// <summary>
        /// Stays between MinAlpha and MaxAlpha, and _increasing holds the current direction. With
        /// the default 0.4 ceiling, a climb from 0.1 takes 30 ticks, about 0.6 s, so a full pulse
        /// lasts about 1.2 s.
        /// </summary>
        private double _currentAlpha = 0.3; // 初始透明度（30%）
        private bool _increasing = true;
        private const double MinAlpha = 0.1; // 最小透明度（10%）
        private const double AlphaStep = 0.01; // 每次增加/减少1%
        private readonly bool _autoRemove; // 是否可点击移除
        private double MaxAlpha // 最大透明度
        {
            get
            {
                // 根据组件高度动态调整最大透明度
                double height = AdornedElement.RenderSize.Height;
                // Heights under 20 cap the pulse at 0.3. Starting from 0.3, the first tick reaches
                // 0.31, is clamped to 0.3 and turns downward.
                if (height < 20) // 极小窗口
                {
                    return 0.3; // 30% - 更低的透明度
                }
                else if (height >= 20 && height < 40)
                {
                    // Every height from 20 up returns 0.4, so this branch and the final return
                    // give the same cap.
                    return 0.4; // 20-40px：40%
                }

                return 0.4; // ≥40px：40%
            }
        }

        // 中间区域的点击区域（透明但可点击）
        private Rect _centerRect;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="adornedElement">被装饰的元素</param>
        /// <param name="gradientStartColor">渐变色开始颜色</param>
        /// <param name="autoRemove">是否可点击自动移除</param>
        public MaskBorderAdorner(UIElement adornedElement, Color? gradientStartColor = null, bool autoRemove = false)
            : base(adornedElement)
        {
            // 使用默认值
            _borderColor = (Color)ColorConverter.ConvertFromString(SetMaskBorderTool.DefaultBorderColorHex);
            // A null colour falls back to the shared default start colour. Only its RGB is used
            // later.
            _gradientStartColorBase = gradientStartColor ?? (Color)ColorConverter.ConvertFromString(SetMaskBorderTool.DefaultGradientStartColorHex);
            _gradientEndColor = (Color)ColorConverter.ConvertFromString(SetMaskBorderTool.DefaultGradientEndColorHex);
            _gradientWidth = SetMaskBorderTool.DefaultGradientWidth;

            _autoRemove = autoRemove;

            // 允许点击事件
            IsHitTestVisible = _autoRemove;
            if (_autoRemove)
            {
                // 添加鼠标点击事件处理
                this.MouseLeftButtonDown += OnMaskClicked;
            }

            // 组件或遮罩离开可视树时停止动画，重新加载时恢复
            Loaded += OnAttachedLoaded;
            // The handlers are attached both to the adorner and to the adorned element, so
            // unloading either one stops the pulse.
            Unloaded += OnDetachedUnloaded;
            if (adornedElement is FrameworkElement element)
            {
                element.Loaded += OnAttachedLoaded;
                element.Unloaded += OnDetachedUnloaded;
            }

            // 启动动画
            StartAnimation();
        }

        private void OnAttachedLoaded(object sender, RoutedEventArgs e)
        {
            // A restart needs three things: no timer already running, so a second timer is never
            // created; the adorner still having a visual parent, meaning it is still in a layer;
            // and the adorned element being loaded, or not being a FrameworkElement. The
            // constructor has already started a timer, so the first Loaded after adding does
            // nothing.
            if (_animationTimer == null && VisualTreeHelper.GetParent(this) != null
                && (!(AdornedElement is FrameworkElement element) || element.IsLoaded))
            {
                StartAnimation();
            }
        }

        private void OnDetachedUnloaded(object sender, RoutedEventArgs e)
        {
            // StopAnimation is idempotent, so receiving Unloaded from both the adorner and the
            // element is harmless.
            StopAnimation();
        }

        /// <summary>
        /// 遮罩点击事件处理
        /// </summary>
        private void OnMaskClicked(object sender, MouseButtonEventArgs e)
        {
            // 点击遮罩即移除
            RemoveSelf();
        }

        /// <summary>
        /// 移除自身
        /// </summary>
        private void RemoveSelf()
        {
            // The timer is stopped first so that a removed adorner is not redrawn. Removal goes
            // through the layer that GetAdornerLayer finds for the adorned element, and a null
            // layer is skipped.
            StopAnimation();
            var layer = System.Windows.Documents.AdornerLayer.GetAdornerLayer(AdornedElement);
            layer?.Remove(this);
            LoggerAi.Info("[MaskBorderAdorner] 点击移除遮罩");
        }

        /// <summary>
        /// 启动呼吸动画
        /// </summary>
        private void StartAnimation()
        {
            // A fresh timer is created on each call. Callers only call this when _animationTimer
            // is null or during construction.
            _animationTimer = new DispatcherTimer
            {
                Interval = System.TimeSpan.FromMilliseconds(20) // 每20ms更新一次
            };

            _animationTimer.Tick += AnimationTick;
            _animationTimer.Start();
        }

        /// <summary>
        /// 动画帧更新
        /// 渐变边框透明度均匀上下浮动
        /// </summary>
        private void AnimationTick(object sender, EventArgs e)
        {
            // 更新透明度
            if (_increasing)
            {
                // Floating-point steps of 0.01 may overshoot the bound slightly, so the value is
                // clamped to MaxAlpha exactly before the direction flips.
                _currentAlpha += AlphaStep;
                if (_currentAlpha >= MaxAlpha)
                {
                    _currentAlpha = MaxAlpha;
                    _increasing = false;
                }
            }
            else
            {
                // The same clamping applies at the lower bound, MinAlpha.
                _currentAlpha -= AlphaStep;
                if (_currentAlpha <= MinAlpha)
                {
                    _currentAlpha = MinAlpha;
                    _increasing = true;
                }
            }

            // 强制重绘
            InvalidateVisual();
        }

        /// <summary>
        /// 停止动画
        /// </summary>
        public void StopAnimation()
        {
            if (_animationTimer != null)
            {
                // Unhooking Tick and clearing the field lets OnAttachedLoaded recognise that no
                // timer is running and start a new one.
                _animationTimer.Stop();
                _animationTimer.Tick -= AnimationTick;
                _animationTimer = null;
            }
        }

        /// <summary>
        /// 绘制遮罩边框
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            double width = AdornedElement.RenderSize.Width;
            double height = AdornedElement.RenderSize.Height;

            // Nothing is drawn before layout gives the element a size.
            if (width <= 0 || height <= 0)
                return;

            // 边框起点偏移
            const double offset = 0;

            // 计算渐变宽度（确保不超过各边实际宽度）
            double maxGradientWidth = _gradientWidth;
            // Example: with an element 30 wide and 100 high, the band depth of 20 is clamped to
            // 15, half the width, so the left and right bands meet in the middle.
            if (maxGradientWidth > width / 2)
                maxGradientWidth = width / 2;
            if (maxGradientWidth > height / 2)
                maxGradientWidth = height / 2;
            if (maxGradientWidth < 0)
                maxGradientWidth = 0;

            // 绘制完整边框（亮色，厚度为 1，无圆角）
            var borderPen = new Pen(new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, _borderColor.R, _borderColor.G, _borderColor.B)), 1);
            // The pen stroke is centred on the rectangle's edges, so half of the 1-unit line lies
            // outside the element.
            drawingContext.DrawRectangle(null, borderPen, new Rect(offset, offset, width, height));

            // 绘制四周渐变边框（暗色，渐变向内延伸）
            byte gradientAlpha = (byte)(_currentAlpha * 255);
            // Example: an alpha of 0.4 gives (byte)(0.4 × 255) = 102, combined with the chosen
            // RGB.
            var gradientStartColor = System.Windows.Media.Color.FromArgb(gradientAlpha, _gradientStartColorBase.R, _gradientStartColorBase.G, _gradientStartColorBase.B);

            // 顶部渐变边框
            var topBrush = new LinearGradientBrush(
                gradientStartColor,
                _gradientEndColor,
                new System.Windows.Point(0, 0),
                new System.Windows.Point(0, 1));
            // The brush uses relative coordinates, so this band runs from the start colour at the
            // outer top edge to the end colour at its inner edge.
            drawingContext.DrawRectangle(topBrush, null, new Rect(offset, offset, width, maxGradientWidth));

            // 底部渐变边框
            var bottomBrush = new LinearGradientBrush(
                gradientStartColor,
                _gradientEndColor,
                new System.Windows.Point(0, 1),
                new System.Windows.Point(0, 0));
            // The band sits flush with the bottom edge, and its gradient runs upward from that
            // edge.
            drawingContext.DrawRectangle(bottomBrush, null, new Rect(offset, height - maxGradientWidth, width, maxGradientWidth));

            // 左侧渐变边框
            var leftBrush = new LinearGradientBrush(
                gradientStartColor,
                _gradientEndColor,
                new System.Windows.Point(0, 0),
                new System.Windows.Point(1, 0));
            // The side bands overlap the top and bottom bands at the corners. The radial corner
            // squares drawn afterwards paint over those overlaps.
            drawingContext.DrawRectangle(leftBrush, null, new Rect(offset, offset, maxGradientWidth, height));

            // 右侧渐变边框
            var rightBrush = new LinearGradientBrush(
                gradientStartColor,
                _gradientEndColor,
                new System.Windows.Point(1, 0),
                new System.Windows.Point(0, 0));
            // The band sits flush with the right edge, and its gradient runs leftward from that
            // edge.
            drawingContext.DrawRectangle(rightBrush, null, new Rect(width - maxGradientWidth, offset, maxGradientWidth, height));

            // 绘制四个角的径向渐变（从角落向外扩散）
            // 只有当渐变宽度大于0时才绘制
            if (maxGradientWidth > 0)
            {
                // This is the same pulsing start colour as the straight bands, so the corners
                // brighten and dim in step with the edges.
                var gradientColor = System.Windows.Media.Color.FromArgb(gradientAlpha, _gradientStartColorBase.R, _gradientStartColorBase.G, _gradientStartColorBase.B);

                // 左上角：中心在左上角，从中心向外扩散
                var tlBrush = new RadialGradientBrush(gradientColor, _gradientEndColor)
                {
                    GradientOrigin = new System.Windows.Point(0, 0),
                    Center = new System.Windows.Point(0, 0),
                    RadiusX = 1,
                    RadiusY = 1
                };
                // The centre and origin sit at the corner, in coordinates relative to the square,
                // and a radius of 1 reaches the opposite edges. The colour therefore fades from
                // the corner point inward.
                drawingContext.DrawRectangle(tlBrush, null, new Rect(0, 0, maxGradientWidth, maxGradientWidth));

                // 右上角：中心在右上角，从中心向外扩散
                var trBrush = new RadialGradientBrush(gradientColor, _gradientEndColor)
                {
                    GradientOrigin = new System.Windows.Point(1, 0),
                    Center = new System.Windows.Point(1, 0),
                    RadiusX = 1,
                    RadiusY = 1
                };
                drawingContext.DrawRectangle(trBrush, null, new Rect(width - maxGradientWidth, 0, maxGradientWidth, maxGradientWidth));

                // 左下角：中心在左下角，从中心向外扩散
                var blBrush = new RadialGradientBrush(gradientColor, _gradientEndColor)
                {
                    GradientOrigin = new System.Windows.Point(0, 1),
                    Center = new System.Windows.Point(0, 1),
                    RadiusX = 1,
                    RadiusY = 1
                };
                drawingContext.DrawRectangle(blBrush, null, new Rect(0, height - maxGradientWidth, maxGradientWidth, maxGradientWidth));

                // 右下角：中心在右下角，从中心向外扩散
                var brBrush = new RadialGradientBrush(gradientColor, _gradientEndColor)
                {
                    GradientOrigin = new System.Windows.Point(1, 1),
                    Center = new System.Windows.Point(1, 1),
                    RadiusX = 1,
                    RadiusY = 1
                };
                drawingContext.DrawRectangle(brBrush, null, new Rect(width - maxGradientWidth, height - maxGradientWidth, maxGradientWidth, maxGradientWidth));
            }

            // 计算中间区域的点击区域（透明但可点击）
            // 用透明矩形填充中间区域，保持区域可点击；左侧和上侧往内缩1px
            const double clickOffset = 1;
            // Example: for a 200×100 element with bands of 20, the centre rectangle starts at (21,
            // 21) and is 159×59. It ends at 180 and 80, so it is inset by 1 only on the left and
            // top.
            double clickWidth = System.Math.Max(0, width - maxGradientWidth * 2 - clickOffset);
            double clickHeight = System.Math.Max(0, height - maxGradientWidth * 2 - clickOffset);
            // When the bands cover the whole element, no centre rectangle is drawn, so the middle
            // is not clickable and _centerRect keeps its previous value.
            if (clickWidth > 0 && clickHeight > 0)
            {
                _centerRect = new Rect(maxGradientWidth + clickOffset, maxGradientWidth + clickOffset, clickWidth, clickHeight);
                // A Transparent brush, unlike a null brush, takes part in hit testing, which is
                // what makes the otherwise empty middle clickable.
                drawingContext.DrawRectangle(System.Windows.Media.Brushes.Transparent, null, _centerRect);
            }
        }
    }
}
