/*
 * RSA key from GetAuthPublicKeyAsync; Version is sent as rsa_version, and the verify-code calls
 * refuse a key with IsBad set.
 */
using System.Security.Cryptography;

namespace Syleren.Identity.Client.Application.Contracts.Response
{
    public class AuthPublicKeyInfo
    {
        public bool IsBad { get; set; }
        public string Version { get; set; }
        public RSAParameters Parameters { get; set; }
    }
}
