/*
 * Keeps system services in a dictionary keyed by ServiceID, shared through the static Instance,
 * and drives them at startup and on session switches. StartService and StopService start or stop a
 * service while adding or removing it, whereas RegisterAsService and UnRegisterService change only
 * the dictionary. The two loops await one service at a time and pass failures to HandleException,
 * so one failing service does not end the loop.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.DataModel.Statistics;

namespace Weldalio.Core.Services
{
    public class ServiceManager : IServiceManager
    {
        public static IServiceManager Instance = new ServiceManager();

        public Dictionary<string, ISystemService> Services { get => _services; set => _services = value; }
        Dictionary<string, ISystemService> _services = new Dictionary<string, ISystemService>();

        public async Task OnStarted()
        {
            foreach (var service in Services.Values)
            {
                try
                {
                    // User services are skipped here; only OnSessionSwitched acts on them, through
                    // SwitchUser.
                    if (service is IUserService)
                        continue;
                   await  service.StartService();
                }
                catch (Exception ex)
                {
                    this.HandleException(ex);
                }
            }
        }

        public async Task OnSessionSwitched()
        {
            foreach (var _service in Services.Values)
            {
                if (_service is IUserService && _service is IUserService service)
                    try
                    {
                        await service.SwitchUser();
                    }
                    catch (Exception ex)
                    {
                        // This error goes to the failing service's own handler, not the manager's.
                        service.HandleException(ex);
                    }
            }
        }

        /// <summary>
        /// Does nothing if the ID is already present. The start is not awaited: the service is
        /// stored once StartService returns its task, and only a synchronous throw keeps it out.
        /// </summary>
        public void StartService(ISystemService service)
        {
            if (!Services.ContainsKey(service.ServiceID))
            {
                service.StartService();
                Services[service.ServiceID] = service;
            }
        }
        public void StopService(ISystemService service)
        {
            if (Services.ContainsKey(service.ServiceID))
            {
                // Removal follows the StopService call, so a throw from it leaves the service
                // registered.
                service.StopService();
                Services.Remove(service.ServiceID);
            }
        }
        public void RegisterAsService(ISystemService service)
        {
            // Overwrites any service with the same ID and starts nothing.
            Services[service.ServiceID] = service;
        }
        public void UnRegisterService(ISystemService service)
        {
            // Stops nothing, and a missing ID is ignored by Dictionary.Remove.
            Services.Remove(service.ServiceID);
        }
    }
}
