/*
 * Wraps one raw SQLite connection pointer with transaction helpers, a close call and a SqlExecuted
 * event, and sets SQLite's process-wide thread mode. The pointer starts null, Close clears it only
 * when SQLite reports success, and teardown frees it once and clears it, so Dispose or destroy
 * after a successful Close does nothing.
 */
using System;
using Native = Weldalio.Native;

namespace Weldalio.Core {
    /// <summary>
    /// Values match SQLite's SQLITE_CONFIG_SINGLETHREAD (1), MULTITHREAD (2) and SERIALIZED (3)
    /// option codes, so the setter passes the cast int straight to sqlite3_config.
    /// </summary>
    public enum SqliteThreadMode {
        Single = 1,
        Multi = 2,
        Serialized = 3,
    }
    public class SqliteEventArgs {
        public readonly string ErrorMessage;
    }
    public partial class SqliteDatabase : IDisposable {
        public delegate void SqlExecutedEventHandler(object sender, SqlExecutedEventArgs e);

        private SqlExecutedEventHandler m_eventSqlExecuted;
        /// <summary>
        /// Event raised when SqlExecuted event is raised from native code.
        /// </summary>
        public event SqlExecutedEventHandler SqlExecuted {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                m_eventSqlExecuted = (SqlExecutedEventHandler)System.Delegate.Combine(m_eventSqlExecuted, value);
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                m_eventSqlExecuted = (SqlExecutedEventHandler)System.Delegate.Remove(m_eventSqlExecuted, value);
            }
        }
        ///<summary>
        ///Raises the SqlExecuted event
        ///</summary>
        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_SqlExecuted(object value0, SqlExecutedEventArgs value1) {
            SqlExecutedEventHandler handler = m_eventSqlExecuted;
            if (handler != null) { handler(value0, value1); }
        }

        public unsafe SqliteDatabase() {
            this.connection_handle = null;
        }

        /// <summary>
        /// Dispose this object.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
            if (disposing) { teardown(); }
            else {
                teardown();
            }
        }

        /// <summary>
        /// Dispose this object and suppress finalize
        /// </summary>
        public void Dispose() {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        ///<summary>
        ///Sets SqliteThreadMode property
        ///</summary>
        public SqliteThreadMode ThreadMode {
            // sqlite3_config takes effect only before SQLite is initialized or any connection is
            // opened, so set this first; its result code is not handed back to the caller.
            set {
                int mode = ((int)(value));
                Native.module.sqlite3_config(mode);
            }
        }

        public SqliteResultCode BeginTransaction() {
            // Plain BEGIN opens a deferred transaction; pair it with CommitTransaction on this
            // same connection.
            return ExecuteSql("begin;");
        }

        public SqliteResultCode CommitTransaction() {
            return ExecuteSql("commit;");
        }

        private unsafe sqlite3* connection_handle;

        public unsafe SqliteResultCode Close() {
            SqliteResultCode result = ((SqliteResultCode)(Native.module.sqlite3_close(this.connection_handle)));
            // sqlite3_close returns SQLITE_OK (0) on success; on any other code, such as
            // SQLITE_BUSY with statements still open, the handle is kept so it can be closed or
            // freed later.
            if (result == 0) { this.connection_handle = null; }
            return result;
        }

        private void destroy() {
            teardown();
        }
        private unsafe void teardown() {
            // Copying to a local and nulling the field afterwards makes a second teardown a no-op.
            sqlite3* native_ptr = connection_handle;
            if (native_ptr != null) {
                Native.module.delete(native_ptr);
                this.connection_handle = null;
            }
        }
    }
    public class SqliteCallbackData {
    }
}
