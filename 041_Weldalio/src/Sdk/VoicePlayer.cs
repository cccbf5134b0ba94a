/*
 * Plays spoken text or a system beep from one background loop, so callers of PlaySound never wait
 * for audio. PlaySound puts a request in a concurrent queue and releases a counting semaphore. The
 * loop started by StartPlayTaskAsync waits on that semaphore, then drains the queue in order.
 * StopTaskAsync cancels the loop, waits up to three seconds for it and discards pending requests;
 * DisposeAsync stops the loop and then frees both semaphores.
 */
using System;
using System.Collections.Concurrent;
using System.Media;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk
{
    public class VoicePlayer : IAsyncDisposable
    {
        private bool _isHasTestVoice = false;
        private bool _isSpeechSupported;
        private CancellationTokenSource? _playbackCts;
        private Task? _playbackTask;

        /// <summary>
        /// Filled from any thread by PlaySound, and emptied only by the loop or by StopTaskAsync.
        /// </summary>
        private readonly ConcurrentQueue<PlaybackRequest> _playbackQueue = new ConcurrentQueue<PlaybackRequest>();
        /// <summary>
        /// Starts at zero and gains one count per request. When the loop drains several requests on
        /// one wake, the leftover counts later find an empty queue, and the loop simply waits
        /// again.
        /// </summary>
        private readonly SemaphoreSlim _playbackSignal = new SemaphoreSlim(0);
        /// <summary>
        /// Held during a beep and its pause; a beep that finds it taken is dropped, not queued.
        /// </summary>
        private readonly SemaphoreSlim _beepSemaphore = new SemaphoreSlim(1, 1);

        private class PlaybackRequest
        {
            public bool IsBeep { get; set; }
            public string TextToSpeak { get; set; }
        }

        public void PlaySound(string textToSpeak = "")
        {
            if (string.IsNullOrEmpty(textToSpeak))
            {
                _playbackQueue.Enqueue(new PlaybackRequest { IsBeep = true });
                _playbackSignal.Release();
                return;
            }

            _playbackQueue.Enqueue(new PlaybackRequest { IsBeep = false, TextToSpeak = textToSpeak });
            _playbackSignal.Release();
        }

        public bool IsRunning()
        {
            // Reports only that a task reference is held, not whether the loop is still alive.
            return _playbackTask != null;
        }
        /// <summary>
        /// 启动后台播放线程
        /// </summary>
        public async Task StartPlayTaskAsync()
        {
            // Stopping first makes this a restart: any old loop is cancelled and every queued
            // request is dropped before the new loop begins.
            await StopTaskAsync();
            if (_playbackTask == null)
            {
                _playbackCts = new CancellationTokenSource();
                _playbackTask = Task.Run(PlaybackLoopAsync, _playbackCts.Token);
            }
        }
        /// <summary>
        /// 停止语音服务
        /// </summary>
        public async Task StopTaskAsync()
        {
            try
            {
                if (SpeechHelper.Instance != null)
                {
                    await SpeechHelper.Instance.StopSpeakingAsync().ConfigureAwait(false);
                }

                _playbackCts?.Cancel();
                // Wakes a loop blocked on the signal; the cancelled token also ends that wait with
                // OperationCanceledException, which the loop catches.
                _playbackSignal?.Release();

                if (_playbackTask != null)
                {
                    try
                    {
                        var timeOutTask = Task.Delay(TimeSpan.FromSeconds(3));
                        var completedTask = await Task.WhenAny(timeOutTask, _playbackTask);
                        // Even after the three-second limit the reference is cleared below, so an
                        // unfinished loop may keep running until it next checks its token.
                        if (completedTask == timeOutTask)
                        {
                            Logger.Info("后台播放线程未能在3秒退出。", true);
                        }
                    }
                    catch (AggregateException ex) when (ex.InnerException is OperationCanceledException)
                    {
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("等待后台播放线程退出时发生异常: " + ex.Message, true);
                    }
                    finally
                    {
                        _playbackTask = null;
                    }
                }

                _playbackCts = null;
                while (_playbackQueue.TryDequeue(out _)) { } // 清空播放队列
                Logger.Info("语音服务已停止。", true);
            }
            catch (Exception)
            {
                Logger.Error("停止语音服务监控时发生异常。", true);
            }

        }
        
        /// <summary>
        /// Stops the playback loop (as StopTaskAsync) and frees its signals; the player is not used again.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            await StopTaskAsync().ConfigureAwait(false);
            // After this, PlaySound fails, because SemaphoreSlim.Release throws
            // ObjectDisposedException on a disposed semaphore.
            _playbackSignal.Dispose();
            _beepSemaphore.Dispose();
        }

        private async Task PlaybackLoopAsync()
        {
            Logger.Info("后台播放线程已启动。", true);
            // The token is read once, so a later StartPlayTaskAsync that replaces the source does
            // not affect this loop.
            var token =_playbackCts!.Token;
            try
            {
                while (!token.IsCancellationRequested)
                {
                    await _playbackSignal.WaitAsync(token);

                    // Drains everything queued, checking for cancellation between requests.
                    while (_playbackQueue.TryDequeue(out var request) && !token.IsCancellationRequested)
                    {
                        try
                        {
                            if (request.IsBeep)
                            {
                                await PlayBeepAsync(token);
                                continue;
                            }
                            var supported = await IsSupportSpeechAsync();
                            // When speech is unsupported, text requests are dropped rather than
                            // kept for later.
                            if (!supported) continue;

                            if (token.IsCancellationRequested) return;
                            SpeechHelper.Instance?.Speak(request.TextToSpeak);
                        }
                        catch (OperationCanceledException) when (token.IsCancellationRequested)
                        {
                        }
                        catch (Exception)
                        {
                            Logger.Error("后台播放线程播放请求时发生错误。", true);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                Logger.Info("后台播放线程已收到取消请求并正在退出。", true);
            }
            catch (Exception)
            {
                Logger.Error("后台播放线程发生未处理异常。", true);
            }
            finally
            {
                Logger.Info("后台播放线程已停止。", true);
            }
        }
        
        private async Task PlayBeepAsync(CancellationToken cancellationToken)
        {
            if (!_beepSemaphore.Wait(0))
            {
                return;
            }
    
            try
            {
                SystemSounds.Beep.Play();
                // Because the loop awaits this method, the pause keeps beeps at least 700 ms
                // apart. Cancellation cuts the pause short and is logged, and the semaphore is
                // released in finally either way.
                await Task.Delay(700, cancellationToken);
            }
            catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
            {
                Logger.Error("播放 Beep 时超时", true);
            }
            catch (Exception ex)
            {
                Logger.Error("播放 Beep 时发生错误: " + ex.Message, true);
            }
            finally
            {
                _beepSemaphore.Release();
            }
        }

        private async Task<bool> IsSupportSpeechAsync()
        {
            // The support test runs once per player: the flag is set before the await and is not
            // reset by StopTaskAsync, so the first result holds for all later requests.
            if (!_isHasTestVoice)
            {
                _isHasTestVoice = true;
                _isSpeechSupported = await SpeechHelper.IsSpeechSupportedAsync();
            }

            if (!_isSpeechSupported)
            {
                return false;
            }

            return true;
        }
    }
}
