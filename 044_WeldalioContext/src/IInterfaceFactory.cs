/*
 * Resolves IWeldalioInterface services by type. A service can be registered as an instance, a
 * resolver function, or a singleton implementation type with a parameterless constructor.
 */
namespace Weldalio.Context
{
    public interface IInterfaceFactory
    {
        T GetInterface<T>() where T : IWeldalioInterface;

        bool AddInterfaceInstance<T>(T iface) where T : IWeldalioInterface;

        bool AddInterfaceResolver<T>(System.Func<IWeldalioInterface> resolver) where T : IWeldalioInterface;

        bool AddInterfaceSingleton<T, TImpl>() where T : IWeldalioInterface
                                              where TImpl : T, new()
            ;
    }
}
