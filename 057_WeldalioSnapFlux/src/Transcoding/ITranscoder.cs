using System;
using Weldalio.SnapFlux.Services.Subscription;

namespace Weldalio.SnapFlux.Transcoding
{
    /// <summary>
    /// Turns a snapshot into one data type (see <see cref="BaseTranscoder"/>).
    /// </summary>
    public interface ITranscoder
    {
        DataType SupportedType { get; }

        /// <summary>Lower values come first among the transcoders of a type.</summary>
        int Priority { get; }

        bool IsEnabled { get; }

        bool CanHandle(DataType type);

        void SetPushService(IPushService pushService);

        void SetTranscodeCallback(Action<TranscodeContext, object> callback);

        void ExecuteTranscode(TranscodeContext context);
    }
}
