/*
 * Cancels the native operation behind native_handler_ptr, both when Cancel is called directly and
 * when the handler is disposed. Disposal runs the cancel first and then hands off to the base
 * Handler disposal.
 */
using System.Security;
using msclr.interop;
using System.Runtime.ExceptionServices;
using System.Diagnostics.CodeAnalysis;

namespace Weldalio.Core
{
    public class AsyncHandler : Handler
    {
        private void Destructor()
	    {
		    Cancel();
	    }

        /// <summary>
        /// Both branches call Destructor, which calls Cancel, and then pass the same flag to
        /// Handler.Dispose inside finally. The base cleanup therefore still runs if Cancel throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
	    protected override void Dispose(bool A_0)
        {
            if (!A_0)
            {
                try
                {
                    Destructor();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
            else
            {
                try
                {
                    Destructor();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
        }
	    public void Cancel()
	    {
		    // When the pointer compares equal to 0 there is nothing to cancel, so the call does
		    // nothing.
		    if (!(0 == native_handler_ptr))
		    {
                native_handler_ptr.op_MemberSelection().Cancel();
		    }
	    }
        private hn native_handler_ptr;
    }

}
