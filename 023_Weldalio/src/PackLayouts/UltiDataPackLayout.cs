using Weldalio.Core.Protocols;

namespace PackLayouts
{
    /// <summary>
    /// The part of UltiDataPackLayout (BinaryPack.cs) that checks a record file
    /// once ParseFiile has copied it out of the pack.
    /// </summary>
    internal partial class UltiDataPackLayout
    {
        /// <summary>
        /// A copied file is kept when its head (flag, field descriptors and index) lies inside the copy.
        /// A file of another version (ErrorVer) is kept as the caller lets it through; the head's
        /// options (lOptions) are read later by ProtocolReader, not here.
        /// </summary>
        private unsafe bool ParseFiile(byte* pFile, int nLength, HdV1FileFlag.FileValidFlag valid, int lOptions)
        {
            if (pFile == null || valid == HdV1FileFlag.FileValidFlag.ErrorData)
            {
                return false;
            }
            var flag = (HdV1FileFlag*)pFile;
            return flag->HeadSize <= nLength;
        }
    }
}
