/*
 * Keeps an ordered list of login handlers behind a lazily created shared instance; Initial
 * registers them, and GetProtocolRequest returns the first whose IsMatch accepts the request type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syleren.Identity.Client.Application.Auth.V1;
using Syleren.Identity.Client.Application.Contracts.Request.Interface;
using Syleren.Identity.Client.Application.Contracts.Dto;

namespace Syleren.Identity.Client.Application.Contracts.Request.Protocol
{
    internal class AuthProtoColManager
    {
        private readonly List<IAuthProtocolRequest> _protocolList = new List<IAuthProtocolRequest>();

        public AuthProtoColManager()
        {
        }


        /// <summary>
        /// Order sets precedence, so the salt handler is asked before the MD5 one; calling Initial
        /// again appends copies that come after the earlier entries and are never reached first.
        /// </summary>
        public void Initial(AuthCenterService service, IAuthProtocolAbility ability)
        {
            // 直接加载核心加密算法
            RegisterProtocol(new SaltAuthRequestProtocol(service, ability));
            RegisterProtocol(new Md5AuthRequestProtocol(service, ability));
        }

        private void RegisterProtocol(IAuthProtocolRequest protocol)
        {
            _protocolList.Add(protocol);
        }

        private static readonly Lazy<AuthProtoColManager> _currentManager =
            new Lazy<AuthProtoColManager>(() => new AuthProtoColManager());
        public static AuthProtoColManager Current => _currentManager.Value;


        /// <summary>
        /// Returns null when no handler matches or Initial has not run.
        /// </summary>
        public IAuthProtocolRequest GetProtocolRequest(AuthRequestType type) => _protocolList.FirstOrDefault(pro => pro.IsMatch(type));
    }
}
