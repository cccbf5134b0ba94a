/*
 * Bundles the application's service objects behind IApplicationAbility. Each property is created
 * once when the instance is constructed and is never replaced. Compression requests go through
 * CompressionsAbility, which picks the compressor by type.
 */
using Weldalio.Core.Interfaces;
using Product.Voyager.Abiliity.DataProcessing;

namespace Product.Voyager
{
    internal class ApplicationAbility : IApplicationAbility
    {
        public INotifyAbility NotifyAbility { get; } = new ApplicationNotifyAbiliity();

        public IDataProcessingAbility DataProcesser { get; } = new DataProcessingAbility();

        public ICompressor Compressor { get; } = new CompressionsAbility();

        public ICryptography Cryptography { get; } = new CryptographyAbility();

        public IBase64 Base64 { get; } = new Base64Ability();
    }
}
