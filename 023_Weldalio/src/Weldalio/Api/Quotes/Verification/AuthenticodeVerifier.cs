/*
 * Checks that a file carries a valid Authenticode signature from an allowed publisher key. Verify
 * runs in a fixed order: the file must exist, the native trust check must return 0, the signing
 * certificate must list the table-defined extended key usage, and the SHA-256 of its DER
 * SubjectPublicKeyInfo must be accepted by SignatureWhitelist. Every failure, including any thrown
 * exception, returns false with a text reason instead of throwing. The DER helpers rebuild the
 * SubjectPublicKeyInfo by hand from the certificate's key OID, parameters and key value.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using App.Text;

namespace Weldalio.Api.Quotes.Verification
{
    public static partial class AuthenticodeVerifier
    {
        public static bool Verify(string dllPath, out string failReason)
        {
            failReason = null;
            // A null, empty or missing path fails before any native call, with the path in the
            // reason.
            if (string.IsNullOrEmpty(dllPath) || !File.Exists(dllPath)) { failReason = StringTable.Text18() + dllPath; return false; }
            try
            {
                var full = Path.GetFullPath(dllPath);
                var code = NativeTrust.WinVerifyTrustFile(full);
                // Any nonzero code from the native check is a failure, and the code is formatted
                // into the reason.
                if (code != 0) { failReason = string.Format(StringTable.Text19(), code); return false; }

                // The signer certificate is read from the same file that passed the trust check.
                using var cert = new X509Certificate2(X509Certificate.CreateFromSignedFile(full));
                if (!HasCodeSigning(cert)) { failReason = StringTable.Text20() + cert.Subject; return false; }
                // The pin is on the key rather than the certificate, so a renewed certificate over
                // the same key pair still matches.
                var thumb = ComputeSpkiSha256(cert);
                if (!SignatureWhitelist.IsAllowed(thumb)) { failReason = StringTable.Text21() + thumb + StringTable.Text22() + cert.Subject; return false; }
                return true;
            }
            catch (System.Exception ex) { failReason = ex.GetType().Name + StringTable.Text23() + ex.Message; return false; }
        }

        /// <summary>
        /// True if any OID in any enhanced key usage extension equals the table OID exactly; a
        /// certificate with no such extension fails.
        /// </summary>
        private static bool HasCodeSigning(X509Certificate2 cert)
            => cert.Extensions.OfType<X509EnhancedKeyUsageExtension>()
                   .SelectMany(e => e.EnhancedKeyUsages.Cast<Oid>())
                   .Any(o => string.Equals(o.Value, StringTable.GetString728(), System.StringComparison.Ordinal));

        /// <summary>
        /// Only RSA and ECDSA keys are accepted. Both branches hash the same SubjectPublicKeyInfo,
        /// and the key objects serve only to test the key type. Any other key type throws, and
        /// Verify turns that into a failure reason.
        /// </summary>
        private static string ComputeSpkiSha256(X509Certificate2 cert)
        {
            byte[] spki;
            using (var rsa = cert.GetRSAPublicKey())
            {
                if (rsa != null) { spki = SubjectPublicKeyInfo(cert); return Sha256Hex(spki); }
            }
            using (var ec = cert.GetECDsaPublicKey())
            {
                if (ec != null) { spki = SubjectPublicKeyInfo(cert); return Sha256Hex(spki); }
            }
            throw new CryptographicException(StringTable.Text24());
        }

        private static string Sha256Hex(byte[] data)
        {
            using var sha = SHA256.Create();
            // Produces 64 uppercase hex digits, with the dashes from BitConverter removed.
            return System.BitConverter.ToString(sha.ComputeHash(data)).Replace("-", string.Empty);
        }

        /// <summary>
        /// The DER SubjectPublicKeyInfo of the certificate's key (net48 has no
        /// ExportSubjectPublicKeyInfo): the algorithm identifier (key OID and its parameters), then
        /// the key as a BIT STRING with no unused bits.
        /// </summary>
        private static byte[] SubjectPublicKeyInfo(X509Certificate2 cert)
        {
            var key = cert.PublicKey;
            // CryptoConfig.EncodeOID yields the complete DER OID element; the raw parameters
            // follow it inside a SEQUENCE.
            var algorithm = Der(0x30, CryptoConfig.EncodeOID(key.Oid.Value).Concat(key.EncodedParameters.RawData).ToArray());
            // The leading 0 is the BIT STRING's count of unused bits.
            var bits = Der(0x03, new byte[] { 0 }.Concat(key.EncodedKeyValue.RawData).ToArray());
            return Der(0x30, algorithm.Concat(bits).ToArray());
        }

        /// <summary>A DER element: tag, definite length (short or long form), content.</summary>
        private static byte[] Der(byte tag, byte[] content)
        {
            var length = new System.Collections.Generic.List<byte>();
            // Builds the big-endian length bytes starting from the lowest byte. Example: 300
            // (0x012C) yields 0x2C, then 0x01 is inserted in front, giving 01 2C.
            for (int n = content.Length; n > 0; n >>= 8) length.Insert(0, (byte)n);
            // Below 128 the length is one byte. Otherwise the header is 0x80 plus the number of
            // length bytes, so 300 bytes of content give tag 82 01 2C, and empty content gives tag
            // 00.
            var head = content.Length < 0x80
                ? new[] { tag, (byte)content.Length }
                : new[] { tag, (byte)(0x80 | length.Count) }.Concat(length).ToArray();
            return head.Concat(content).ToArray();
        }

        private static partial class NativeTrust
        {
            private static readonly System.Guid WinTrustActionGenericVerifyV2 = new System.Guid(StringTable.GetString727());
            private const uint WTD_UI_NONE = 2;
            private const uint WTD_REVOKE_NONE = 0;
            private const uint WTD_CHOICE_FILE = 1;
            private const uint WTD_STATEACTION_IGNORE = 0;
            private const uint WTD_REVOCATION_CHECK_NONE = 16;
            private const uint WTD_DISABLE_MD2_MD4 = 8192;

            /// <summary>
            /// Field order and types follow the native WINTRUST_FILE_INFO layout, so they must not
            /// be reordered.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            private struct WinTrustFileInfo
            {
                public uint StructSize; public System.IntPtr FilePath; public System.IntPtr FileHandle; public System.IntPtr KnownSubject;
            }

            /// <summary>
            /// Sequential layout mirrors the native WINTRUST_DATA structure field for field; its
            /// union of choice pointers is the single FilePointer field.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            private struct WinTrustData
            {
                public uint StructSize; public System.IntPtr PolicyCallbackData; public System.IntPtr SipClientData;
                public uint UiChoice; public uint RevocationChecks; public uint UnionChoice;
                public System.IntPtr FilePointer; public uint StateAction; public System.IntPtr StateData;
                public System.IntPtr UrlReference; public uint ProviderFlags; public uint UiContext; public System.IntPtr SignatureSettings;
            }

            /// <summary>
            /// ExactSpelling binds the export named WinVerifyTrust itself, with no A or W suffix
            /// added.
            /// </summary>
            [DllImport("wintrust.dll", EntryPoint = "WinVerifyTrust", CharSet = CharSet.Unicode, ExactSpelling = true)]
            private static extern int WinVerifyTrust(System.IntPtr hwnd, ref System.Guid pgActionID, ref WinTrustData pWVTData);
        }
    }
}
