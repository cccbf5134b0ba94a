namespace Weldalio.Core.Interfaces
{
    /// <summary>
    /// Compresses or decompresses a byte range as the parameter says.
    /// </summary>
    public interface ICompressor
    {
        byte[] Run(CompressParam param);
    }
}
