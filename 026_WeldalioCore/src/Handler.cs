/*
 * Keeps a list of IDisposable resources that callers attach and detach fluently. The list is held
 * by a GCHandle, and both disposal paths call ReleaseResources.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using msclr.interop;
using System.Runtime.ExceptionServices;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;

namespace Weldalio.Core
{
    public partial class Handler : IDisposable
    {
        /// <summary>
        /// GCHandle.Alloc with the default handle type keeps the resource list reachable through
        /// the handle. The handle is kept boxed in _gchandle.
        /// </summary>
        public Handler()
	    {
		    _related_resources = new List<IDisposable>();
		    _gchandle = null;
		    GCHandle handle = GCHandle.Alloc(_related_resources);
		    _gchandle = (ValueType)handle;
	    }
	    private void Destructor()
	    {
            ReleaseResources();
	    }
	    /// <summary>
	    /// Attach and detach return this so that calls can be chained. A resource may be attached
	    /// twice, and detach removes only the first match: attach(r) twice, then detach(r), leaves
	    /// one r.
	    /// </summary>
	    public Handler attach_related_resource(IDisposable resource)
	    {
		    _related_resources.Add(resource);
		    return this;
	    }

	    public Handler detach_related_resource(IDisposable resource)
	    {
		    _related_resources.Remove(resource);
		    return this;
	    }

        /// <summary>
        /// Explicit disposal and the finalizer path both end in ReleaseResources; explicit disposal
        /// reaches it through Destructor.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
	    protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Destructor();
            }
            else
            {
                ReleaseResources();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
	    private List<IDisposable> _related_resources;
	    private ValueType _gchandle;
    }
}
