/*
 * Exposes authentication operations by forwarding each call to native_auth_service and returning
 * its result; GetAuthInfo wraps the native result in a new AuthInfo. Disposing this object
 * disposes native_auth_service.
 */
using System;
using System.Security;
using msclr.interop;
using System.Runtime.ExceptionServices;
using System.Diagnostics.CodeAnalysis;

namespace Weldalio.Core
{
    public class AuthService : IService, IDisposable
    {
        public AuthInfo GetAuthInfo()
	    {
		    return new AuthInfo(native_auth_service.op_MemberSelection().GetAuthInfo());
	    }
	    public void TryAuth()
        {
            native_auth_service.op_MemberSelection().TryAuth();
            return;
        }
        public bool RegetPassport()
        {
            return native_auth_service.op_MemberSelection().RegetPassport();
        }
        public bool SavePassportText()
        {
            return native_auth_service.op_MemberSelection().SavePassportText();
        }
	    public void Destructor()
	    {
	    }

        /// <summary>
        /// Only explicit disposal (A_0 true) disposes native_auth_service; the finalizer path
        /// (false) does nothing here.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
	    protected virtual void Dispose(bool A_0)
        {
            if (A_0)
            {
                try
                {
                }
                finally
                {
                    ((IDisposable)native_auth_service).Dispose();
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Called after the native service is disposed, so the runtime does not also finalize
            // this object.
            GC.SuppressFinalize(this);
        }
        private readonly hr native_auth_service;
    }  
}
