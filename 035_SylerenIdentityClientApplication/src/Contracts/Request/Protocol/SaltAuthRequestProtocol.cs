/*
 * Handles the Salt, SaltDebug and SaltTest login types by chaining the AuthSaltProtocol steps. It
 * encrypts the account with the public key, fetches salt data, encrypts the password with Crnd and
 * that salt, and then logs in with the returned dsk.
 */
using Syleren.Identity.Client.Application.Auth.V1;
using Syleren.Identity.Client.Application.Contracts.Dto;
using Syleren.Identity.Client.Application.Contracts.Request.Interface;
using Syleren.Identity.Client.Application.Contracts.Request.Response;
using Syleren.Identity.Client.Application.Contracts.Response;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Syleren.Identity.Client.Application.Contracts.Request.Protocol
{
    internal class SaltAuthRequestProtocol : IAuthProtocolRequest
    {
        private readonly AuthCenterService _service;
        private readonly IAuthProtocolAbility _ability;

        public SaltAuthRequestProtocol(AuthCenterService service, IAuthProtocolAbility ability)
        {
            this._service = service;
            this._ability = ability;
            // Sets the static Protocol that GetSaltDataAsync reads, so the most recently
            // constructed instance's ability is the one used there.
            AuthSaltProtocol.Protocol = ability;
        }

        public bool IsMatch(AuthRequestType type)
            => new AuthRequestType[]
            {
                     AuthRequestType.Salt,
                     AuthRequestType.SaltDebug,
                     AuthRequestType.SaltTest
            }.Contains(type);

        public async Task<Response<AuthSessionInfo>> HandleRequest(AuthRequestBase request)
        {
            Helpers.Validate(_ability);
            Helpers.Validate(_service);

            if (request is AuthInfoRequest authRequest)
            {
                var encryptAcount = _ability.EncryptString(authRequest.Account, authRequest.PublicKeyInfo.Parameters);
                var saltData = await AuthSaltProtocol.GetSaltDataAsync(_service, authRequest, encryptAcount);
                // Crnd is also sent in the X-Auth-Crnd header, so the password encryption and the
                // request headers use the same value.
                var saltEncryptPassword = _ability.EncryptPasswordWidthSalt(authRequest.Password, AuthSaltProtocol.Crnd, saltData, authRequest.PublicKeyInfo);
                return await AuthSaltProtocol.DoSaltAuthAsync(_service, authRequest, encryptAcount, saltEncryptPassword, saltData.Result.Dsk, authRequest.PublicKeyInfo);
            }

            // Any request that is not an AuthInfoRequest, including null, ends here.
            throw new ArgumentNullException(nameof(request));
        }
    }
}
