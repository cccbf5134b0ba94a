using System;
using System.Runtime.InteropServices;

namespace Weldalio.Core
{
    /// <summary>
    /// The release half of Handler: disposing the handler disposes every resource still attached
    /// to it and frees the handle that kept the resource list reachable.
    /// </summary>
    public partial class Handler
    {
        private void ReleaseResources()
        {
            if (_related_resources != null)
            {
                foreach (var resource in _related_resources.ToArray())
                {
                    resource.Dispose();
                }
                _related_resources.Clear();
            }
            if (_gchandle != null)
            {
                var handle = (GCHandle)_gchandle;
                if (handle.IsAllocated)
                {
                    handle.Free();
                }
                _gchandle = null;
            }
        }
    }
}
