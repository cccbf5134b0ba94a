/*
 * Gives every concrete transcoder one shared run path. ExecuteTranscode checks that the transcoder
 * is enabled, calls the subclass's ExecuteTranscodeSync, and hands any TransResult to the
 * completion callback. The push service and the callback are supplied after construction through
 * setters. The push helpers look up the wrappers registered for a security or for a subscription's
 * type and period.
 */
using System;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.DataModel.Business;
using Weldalio.SnapFlux.Services.Subscription;
using Microsoft.Extensions.Logging;

namespace Weldalio.SnapFlux.Transcoding;

/// <summary>
/// 基础转码器抽象类
/// </summary>
public abstract class BaseTranscoder : ITranscoder
{
    protected readonly ILogger<SnapFluxManager> _logger;
    protected readonly IDataAccessor _dataAccessor;
    /// <summary>
    /// Assigned after construction by SetPushService and null until then; while it is null, the
    /// push helpers return without doing anything.
    /// </summary>
    protected IPushService _pushService;
    /// <summary>
    /// Assigned by SetTranscodeCallback and may stay null, in which case a finished transcode
    /// notifies no one.
    /// </summary>
    protected Action<TranscodeContext, object> _transcodeCallback;

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="dataAccessor">K线数据查询服务（可选）</param>
    /// <param name="logger">日志记录器（可选）</param>
    protected BaseTranscoder(
        IDataAccessor dataAccessor = null,
        ILogger<SnapFluxManager> logger = null
    )
    {
        _dataAccessor = dataAccessor;
        _logger = logger;
    }

    /// <summary>
    /// 支持的数据类型
    /// </summary>
    public abstract DataType SupportedType { get; }

    /// <summary>
    /// 优先级
    /// </summary>
    public virtual int Priority => 0;

    /// <summary>
    /// 是否启用
    /// </summary>
    public virtual bool IsEnabled => true;

    /// <summary>
    /// 是否可以处理指定类型的数据
    /// </summary>
    public virtual bool CanHandle(DataType type)
    {
        // Both conditions must hold, so a disabled transcoder accepts no type even when
        // SupportedType matches.
        return IsEnabled && SupportedType == type;
    }

    /// <summary>
    /// 设置推送服务
    /// </summary>
    /// <param name="pushService">推送服务实例</param>
    public void SetPushService(IPushService pushService)
    {
        // Throws on null, so this method cannot clear a push service once it has been set.
        _pushService = pushService ?? throw new ArgumentNullException(nameof(pushService));
    }

    /// <summary>
    /// 设置转码完成通知回调
    /// </summary>
    /// <param name="callback">回调方法，参数为转码后的数据</param>
    public void SetTranscodeCallback(Action<TranscodeContext, object> callback)
    {
        _transcodeCallback = callback;
    }

    /// <summary>
    /// 执行转码 - 同步执行转码
    /// </summary>
    /// <param name="context">转码上下文</param>
    public void ExecuteTranscode(TranscodeContext context)
    {
        // Because SupportedType is compared with itself, this check comes down to IsEnabled. A
        // disabled transcoder logs a warning, leaves TransResult untouched and fires no callback.
        if (!CanHandle(SupportedType))
        {
            _logger?.LogWarning("转码器 {TranscoderType} 无法处理数据类型 {DataType}",
                GetType().Name, SupportedType);
            return;
        }

        _logger?.LogDebug("同步转码 - Security: {SecurityCode}, Type: {DataType}",
            context.Security.Code, SupportedType);
        // Runs on the caller's thread; an exception from the subclass propagates and the callback
        // below is skipped.
        ExecuteTranscodeSync(context);
        _logger?.LogDebug("同步转码完成 - Security: {SecurityCode}, Type: {DataType}",
            context.Security.Code, SupportedType);

        // 如果有转码结果且设置了回调，则触发通知
        if (context?.TransResult != null)
        {
            // The callback gets TransResult; subclasses signal success only by setting
            // TransResult.
            _transcodeCallback?.Invoke(context, context.TransResult);
        }
    }
    
    /// <summary>
    /// 推送实时数据
    /// </summary>
    /// <param name="security">证券</param>
    /// <param name="data">实时数据</param>
    protected virtual void PushRealtimeData(Security security,
        IRealtimeSubScribeData data)
    {
        // Returns early if SetPushService was never called, so a transcoder can be run on its own
        // without pushing anything.
        if (_pushService == null)
        {
            return;
        }

        var wrappers = _pushService.GetRealtimePushWrappers(security);
        foreach (var wrapper in wrappers)
        {
        }
    }

    /// <summary>
    /// 推送订阅数据
    /// </summary>
    /// <param name="context">转码上下文</param>
    /// <param name="data">订阅数据</param>
    protected virtual void PushQuoteData(TranscodeContext context,
        IQuoteSubscribeData data)
    {
        if (_pushService == null)
        {
            return;
        }

        // Only DataType and Period are copied from the transcode context, which are the only
        // members SubscriptionContext uses for equality and hashing.
        var subscriptionContext = new SubscriptionContext(context.DataType)
        {
            Period = context.Period,
        };
        var wrappers = _pushService.GetQuotePushWrappers(context.Security, subscriptionContext);
        foreach (var wrapper in wrappers)
        {
        }
    }

    /// <summary>
    /// 执行同步转码 - 子类实现具体的转码逻辑
    /// </summary>
    /// <param name="context">转码上下文</param>
    protected abstract void ExecuteTranscodeSync(TranscodeContext context);
}
