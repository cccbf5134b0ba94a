/*
 * Bundles this product's ability implementations behind IApplicationAbility; each initialized
 * property is built once per instance, and Compressor dispatches by compression type.
 */
namespace Product.B2B
{
    using Weldalio.Core.Interfaces;

    internal class ApplicationAbility : IApplicationAbility
    {
        public IDataProcessingAbility DataProcesser { get; }

        public INotifyAbility NotifyAbility { get; } = new ApplicationNotifyAbiliity();

        public ICompressor Compressor { get; } = new CompressionsAbility();

        public ICryptography Cryptography { get; } = new CryptographyAbility();

        public IBase64 Base64 { get; } = new Base64Ability();
    }
}
