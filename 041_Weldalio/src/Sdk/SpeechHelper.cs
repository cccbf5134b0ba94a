/*
 * Wraps the SAPI SpVoice COM engine, created from its ProgID, in a lazily built singleton that can
 * speak text, stop speech, report whether speech is usable and release the engine.
 * IsSpeechSupportedAsync awaits one shared cached task that needs three things: a live engine, an
 * installed voice whose description mentions Chinese, and an audio probe that finishes within two
 * seconds. Speak hands the blocking engine call to the thread pool, and _isSpeaking turns away new
 * requests while it runs. Dispose stops speech, releases the COM object and sets _disposed, after
 * which Speak and StopSpeakingAsync return at once.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk;

/// <summary>
/// 提供文本转语音功能的辅助类
/// </summary>
/// <remarks>
/// 此类封装了 Microsoft SAPI 语音引擎，提供中文语音播报功能。
/// 支持同步和异步操作模式，并提供了状态管理和资源清理机制。
/// </remarks>
public sealed class SpeechHelper : IDisposable
{
    /// <summary>
    /// 获取类的单例实例
    /// </summary>
    /// <remarks>
    /// 使用延迟初始化模式确保线程安全
    /// </remarks>
    public static SpeechHelper Instance => _instance.Value;

    /// <summary>
    /// 延迟初始化的实例容器
    /// </summary>
    /// <remarks>
    /// 使用 Lazy 确保线程安全的延迟创建
    /// </remarks>
    private static readonly Lazy<SpeechHelper> _instance = new(() => new SpeechHelper(), LazyThreadSafetyMode.ExecutionAndPublication);

    /// <summary>
    /// 语音引擎对象
    /// </summary>
    /// <remarks>
    /// 存储SAPI语音引擎的COM对象实例
    /// </remarks>
    private dynamic? _voice;

    /// <summary>
    /// 对象是否已被释放
    /// </summary>
    /// <remarks>
    /// 用于防止释放后的继续使用
    /// </remarks>
    private bool _disposed;

    /// <summary>
    /// 当前是否正在进行语音播报
    /// </summary>
    /// <remarks>
    /// 使用volatile确保多线程环境下的状态一致性
    /// </remarks>
    private volatile bool _isSpeaking;

    /// <summary>
    /// 当前语音播报任务
    /// </summary>
    /// <remarks>
    /// 用于跟踪异步语音播报操作的执行状态
    /// </remarks>
    private Task? _speakTask;

    /// <summary>
    /// SAPI语音控制参数常量
    /// </summary>
    /// <remarks>
    /// SVSFPurgeBeforeSpeak参数用于在播报前清除所有待播报内容
    /// </remarks>
    private const int SVSFPurgeBeforeSpeakParam = 2; // SVSFPurgeBeforeSpeak

    /// <summary>
    /// 缓存字段
    /// </summary>
    public static Lazy<Task<bool>> IsSupportedCache = CreateNewCache();

    /// <summary>
    /// 初始化语音引擎
    /// </summary>
    /// <remarks>
    /// 创建SAPI语音对象并设置初始参数：
    /// 1. 创建SAPI.SpVoice COM对象
    /// 2. 设置默认语速为0（正常速度）
    /// 3. 设置默认音量为100（最大音量）
    /// </remarks>
    private SpeechHelper()
    {
        // Any failure is logged and leaves _voice null. That includes an unregistered ProgID,
        // where GetTypeFromProgID yields null and CreateInstance then throws. Every other member
        // checks _voice for null and bails out.
        try
        {
            var voiceType = Type.GetTypeFromProgID("SAPI.SpVoice");
            _voice = Activator.CreateInstance(voiceType);
            if (_voice != null)
            {
                // SAPI rate runs from -10 to 10 and volume from 0 to 100, so this gives normal
                // speed at full volume.
                _voice.Rate = 0;
                _voice.Volume = 100;
            }
        }
        catch (Exception ex)
        {
            Logger.Error($"初始化语音引擎失败: {ex.Message}", true);
            _voice = null;
        }
    }

    /// <summary>
    /// 检查系统支持情况
    /// </summary>
    /// <returns>如果系统支持TTS功能返回true，否则返回false</returns>
    /// <remarks>
    /// 通过检查SAPI语音引擎和中文语音包的可用性来判断系统是否支持TTS功能
    /// </remarks>
    public static async Task<bool> IsSpeechSupportedAsync()
    {
        // The first caller starts the probe; every later caller gets the same task and result,
        // including a cached false.
        return await IsSupportedCache.Value.ConfigureAwait(false);
    }

    /// <summary>
    /// IsSupportedCache is public and writable, so assigning a new value from this method makes the
    /// next IsSpeechSupportedAsync call probe again.
    /// </summary>
    private static Lazy<Task<bool>> CreateNewCache()
    {
        return new Lazy<Task<bool>>(async () =>
        {
            try
            {
                // Reading Instance here builds the singleton if nothing else has yet.
                var speechObject = Instance._voice;
                if (speechObject == null)
                {
                    return false;
                }
                if (!HasChineseVoice())
                {
                    return false;
                }
                // The audio probe runs only after the engine and a Chinese voice are found. Only
                // this failure is logged here because HasChineseVoice logs its own.
                var isAvailable = await IsAudioOutputAvailableAsync().ConfigureAwait(false);
                if (!isAvailable)
                {
                    Logger.Error("当前系统不支持语音功能", true);
                }
                return isAvailable;
            }
            catch (Exception)
            {
                Logger.Error("当前系统不支持语音功能", true);
                return false;
            }
        }, LazyThreadSafetyMode.ExecutionAndPublication);
    }

    /// <summary>
    /// 检查系统是否支持中文语音
    /// </summary>
    /// <returns>如果系统支持中文语音返回true，否则返回false</returns>
    /// <remarks>
    /// 通过分析可用语音列表中是否包含中文语音来判断系统是否支持中文语音
    /// </remarks>
    public static bool HasChineseVoice()
    {
        try
        {
            if (Instance._voice == null)
            {
                return false;
            }
            // Empty filter strings ask SAPI for every installed voice. The collection is used
            // through late binding, so a wrong member name fails only at run time, inside the
            // catch.
            dynamic voices = Instance._voice.GetVoices(string.Empty, string.Empty);

            for (var i = 0; i < voices.Count; i++)
            {
                var voice = voices.Item(i);
                // The match is a case-insensitive substring test, so a description such as "...
                // chinese (Taiwan)" counts.
                var index = voice.GetDescription().IndexOf("Chinese", StringComparison.OrdinalIgnoreCase);
                if (index >= 0 || voice.GetDescription().IndexOf("Microsoft Simplified Chinese", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }
            }

            Logger.Error("系统语音不支持中文", true);
            return false;
        }
        catch (Exception ex)
        {
            Logger.Error($"系统语音不支持中文 异常 {ex.Message}", true);
            return false;
        }
    }

    /// <summary>
    /// 异步播报文本内容
    /// </summary>
    /// <param name="text">要播报的文本内容</param>
    /// <remarks>
    /// 检查状态后在后台线程异步执行文本到语音的转换
    /// 使用Task.Run在线程池中执行任务
    /// 包含异常处理机制，避免应用程序崩溃
    /// </remarks>
    public void Speak(string text)
    {
        // Only one utterance at a time: a call made while one is playing is dropped, not queued.
        if (_voice == null || string.IsNullOrEmpty(text) || _isSpeaking || _disposed)
        {
            return;
        }

        // Speak returns at once; the engine call below runs on the thread pool.
        _speakTask = Task.Run(() =>
        {
            if (_disposed)
            {
                return Task.CompletedTask;
            }
            try
            {
                _isSpeaking = true;
                // Flag 0 is SAPI's default, synchronous mode, so this call blocks until the text
                // is spoken and _isSpeaking stays true for the whole utterance.
                _voice.Speak(text, 0);
            }
            catch (Exception ex)
            {
                Logger.Error($"语音播报过程中发生错误: {ex.Message}", true);
            }
            finally
            {
                // After Dispose the flag is left as Dispose set it.
                if (!_disposed)
                {
                    _isSpeaking = false;
                }
            }

            return Task.CompletedTask;
        });
    }

    /// <summary>
    /// 异步停止语音播报
    /// </summary>
    /// <returns>表示异步操作的任务</returns>
    /// <remarks>
    /// 使用SVSFPurgeBeforeSpeakParam参数清除所有待播报内容
    /// 包含COM异常处理，确保操作安全性
    /// </remarks>
    public async Task StopSpeakingAsync()
    {
        if (_disposed || _voice == null)
        {
            return;
        }

        try
        {
            await Task.Run(() =>
            {
                try
                {
                    if (!_disposed && _voice != null)
                    {
                        // Speaking empty text with the purge flag discards the current and queued
                        // speech without adding anything.
                        _voice.Speak(string.Empty, SVSFPurgeBeforeSpeakParam); // 直接同步操作
                    }
                }
                catch (COMException comEx)
                {
                    // The HRESULT is formatted in hex, e.g. -2147467259 logs as 80004005.
                    Logger.Error(
                        $"COM Exception in SAPI Stop: {comEx.ErrorCode:X}, {comEx.Message}", true);
                }
                catch (Exception ex)
                {
                    Logger.Error($"Exception in SAPI Stop: {ex.Message}", true);
                }
            }).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            Logger.Error($"Failed to stop voice asynchronously: {ex}", true);
        }
    }

    /// <summary>
    /// 检查音频输出设备是否可用
    /// </summary>
    /// <returns>如果音频输出设备可用返回true，否则返回false</returns>
    /// <remarks>
    /// 异步检查音频输出设备是否可用
    /// 通过尝试播放一个空字符串来测试音频输出设备的可用性
    /// 使用超时机制防止长时间等待
    /// 包含COM异常处理，增强方法的鲁棒性
    /// </remarks>
    public static async Task<bool> IsAudioOutputAvailableAsync()
    {
        if (Instance._voice == null)
        {
            return false;
        }

        try
        {
            var speakTask = Task.Run(() =>
            {
                try
                {
                    // Uses the same purge call as StopSpeakingAsync, so the probe also cuts off
                    // any speech in progress. Reaching the return means the device accepted the
                    // call.
                    Instance._voice.Speak(string.Empty, SVSFPurgeBeforeSpeakParam); // 直接检查设备
                    return true;
                }
                catch (COMException ex) when (ex.ErrorCode == unchecked((int)0x8004503A))
                {
                    // Only the HRESULT in the filter above lands here; any other failure falls to
                    // the next catch, which also yields false.
                    Logger.Error($"语音设备不可用  comE={ex.Message}", true);
                    return false;
                }
                catch (Exception ex)
                {
                    Logger.Error($"语音设备异常 ex={ex.Message}", true);
                    return false;
                }
            });

            // Task.Delay(-1) never ends on its own, so it finishes only when this token cancels
            // after 2000 ms. If that happens first, WhenAny returns the delay and completed is
            // false, while the probe keeps running in the background.
            using var cts = new CancellationTokenSource(2000);
            var completed = await Task.WhenAny(speakTask, Task.Delay(-1, cts.Token)) == speakTask;
            if (completed)
            {
                // When the probe wins the race, its own true or false becomes the answer.
                completed = await speakTask;
            }

            return completed;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// 释放资源
    /// </summary>
    /// <remarks>
    /// 释放语音引擎资源并停止语音播报
    /// 实现IDisposable接口，确保资源正确释放
    /// 包含异常处理，确保即使在异常情况下也能正确清理资源
    /// </remarks>
    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }
        // Stopping is waited on synchronously so that speech is purged before the COM object goes
        // away.
        try
        {
            // 先等待停止语音操作完成，但不等待COM对象释放
            StopSpeakingAsync().GetAwaiter().GetResult();

            // 然后安全地释放COM对象
            if (_voice != null)
            {
                // Decrements the runtime callable wrapper's reference count. Nulling the field
                // afterwards makes every later null check bail out.
                Marshal.ReleaseComObject(_voice);
                _voice = null;
            }
        }
        catch (Exception ex)
        {
            Logger.Error($"释放语音资源时发生错误: {ex.Message}", true);
        }
        finally
        {
            // Set even if stopping or release threw, so a second Dispose returns at the first
            // check instead of retrying.
            _disposed = true;
            _isSpeaking = false;
        }
    }
}
