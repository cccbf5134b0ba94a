using System.Collections.Generic;

namespace Weldalio.SnapFlux.Transcoding
{
    /// <summary>
    /// The transcoders by data type (see <see cref="TranscoderRegistry"/>).
    /// </summary>
    public interface ITranscoderRegistry
    {
        void Register(ITranscoder transcoder);

        IEnumerable<ITranscoder> GetTranscoders(DataType dataType);

        IEnumerable<ITranscoder> GetAllTranscoders();

        void Unregister(DataType dataType);
    }
}
