/*
 * Offers a cloud service that forwards unique-id creation to native_cloud_service and looks up
 * sub-services in clouds by their business name. Disposing this object disposes
 * native_cloud_service.
 */
using System;
using System.Collections.Generic;
using System.Security;
using msclr.interop;
using System.Runtime.ExceptionServices;
using System.Diagnostics.CodeAnalysis;

namespace Weldalio.Core
{
    public class CloudService : IService, IDisposable
    {
	    public string shared_head_path;
	    public string shared_body_path;
        public uint CreateUniqueId()
        {
            return native_cloud_service.op_MemberSelection().CreateUniqueId();
        }
	    /// <summary>
	    /// Scans clouds in list order and returns the first entry whose GetBizName equals name by
	    /// string value. It returns null when no entry matches.
	    /// </summary>
	    public ICloudService FindSubCloudService(string name)
	    {
            foreach(ICloudService each in clouds)
		    {
			    if (each.GetBizName() == name)
				    return each;
		    }
		    return null;
	    }
	    public void Destructor()
	    {
	    }
	    /// <summary>
	    /// Only explicit disposal releases native_cloud_service; the finalizer path (false) leaves
	    /// it alone.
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
                    ((IDisposable)native_cloud_service).Dispose();
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private readonly hu native_cloud_service;
        private List<ICloudService> clouds;
    }

}
