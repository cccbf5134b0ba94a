/*
 * Gathers the helper services that sit beside business logic: display schemes, the shared timer,
 * service status, cloud storage, APM, Bratenor telemetry, trace ids, logging, content checks and
 * HTTP.
 */
namespace Weldalio.Context
{
    public interface IAuxiliaryFacilities : IWeldalioInterface
    {
        IDisplaySchemeManager DisplaySchemeManager { get; }
        IGlobalTimer GlobalTimer { get; }
        IServiceStatusCenter ServiceStatusCenter { get; }
        ICloudStorage CloudStorage { get; }

        IApmCenter ApmCenter { get; }

        IWeldalioBratenor WeldalioBratenor { get; }

        ITraceIDControl TraceIDControl { get; }

        ILogger Logger { get; }

        IContentSecurityChecker ContentSecurityChecker { get; }

        IWeldalioHttp WeldalioHttp { get; }
    }
}
