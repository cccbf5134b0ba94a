/*
 * Bridges managed user objects to native user records. UserInfo holds a native user pointer
 * wrapper, answers status queries by calling through to it, hands out the raw pointer via
 * to_native and releases the wrapper on Dispose. UserManagement picks a guest user and passes a
 * UserInfo's native pointer to the native user-management singleton.
 */
using System;
using Native = Weldalio.Native;

namespace Weldalio.Core {
    public sealed partial class UserManagement {
        public UserManagement() {}

        public static UserInfo GuestUser {
            get {
                // Evaluated on each access: the existing guest is returned unless it reports
                // is_bad, in which case NewGuestUser is used.
                return (ExistedGuestUser.is_bad())? NewGuestUser: ExistedGuestUser;
            }
        }

        public static unsafe void SetUserInfo(UserInfo info) {
            // Only the raw native pointer of info is passed on; a null info throws
            // NullReferenceException.
            Native.user_management.get_instance()->set_user_info(info.to_native());
        }
    }
    public partial class UserInfo : IDisposable {
        private readonly user_info_ptr _native;
        #region "Marshalling Wrappers"

        public static unsafe UserInfo from_native(Native.user_info* info) {
            // Each call wraps the pointer in a new UserInfo, so two calls for one pointer give two
            // distinct managed objects.
            return new UserInfo(info);
        }

        public unsafe bool is_guest() {
            return user_info_ptr.op_MemberSelection(_native)->is_guest();
        }

        public unsafe bool is_active() {
            return user_info_ptr.op_MemberSelection(_native)->is_active();
        }

        /// <summary>
        /// is_third_login and is_third_user_login both read is_third_user, so they always agree.
        /// </summary>
        public unsafe bool is_third_login() {
            return user_info_ptr.op_MemberSelection(_native)->is_third_user();
        }

        #endregion
        #region "Properties"

        public unsafe bool is_password_saved {
            get {
                return user_info_ptr.op_MemberSelection(_native)->is_password_saved();
            }
        }

        public unsafe bool is_third_user_login {
            get {
                return user_info_ptr.op_MemberSelection(_native)->is_third_user();
            }
        }

        #endregion

        public unsafe Native.user_info* to_native() {
            return user_info_ptr.op_PointerDereference(_native);
        }

        public void destroy() {
        }

        /// <summary>
        /// Dispose this object.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                try { }
                finally {
                    _native.Dispose();
                }
            }
        }

        /// <summary>
        /// Dispose this object and suppress finalize
        /// </summary>
        public void Dispose() {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
    
}
