/*
 * Extension methods that register types with an Autofac ContainerBuilder and return the builder so
 * calls can be chained. Singleton maps to SingleInstance (one object per container), transient to
 * InstancePerDependency (a new object on every resolve), and scoped to InstancePerLifetimeScope
 * (one object per lifetime scope).
 */
using Autofac;

namespace Weldalio.Sdk
{
    public static class ContainerBuilderExtension
    {
        public static ContainerBuilder AddSingleton<TService, TImpl>(this ContainerBuilder builder)
            where TImpl : TService
        {
            builder.RegisterType<TImpl>().As<TService>().SingleInstance();
            return builder;
        }

        public static ContainerBuilder AddSingleton<TService>(this ContainerBuilder builder, TService instance)
            where TService : class
        {
            // Hands out the given object itself on every resolve of TService; the container never
            // constructs it.
            builder.RegisterInstance(instance).As<TService>().SingleInstance();
            return builder;
        }

        public static ContainerBuilder AddTransient<TService, TImpl>(this ContainerBuilder builder)
            where TImpl : class, TService
        {
            builder.RegisterType<TImpl>().As<TService>().InstancePerDependency();
            return builder;
        }

        public static ContainerBuilder AddScoped<TService, TImpl>(this ContainerBuilder builder)
            where TImpl : TService
        {
            builder.RegisterType<TImpl>().As<TService>().InstancePerLifetimeScope();
            return builder;
        }

        public static ContainerBuilder AddSingleton<TImpl>(this ContainerBuilder builder)
            where TImpl :class
        {
            // The AsSelf overloads register the type under its own concrete type only, so
            // resolving it through an interface it implements fails unless that interface is
            // registered separately.
            builder.RegisterType<TImpl>().AsSelf().SingleInstance();
            return builder;
        }

        public static ContainerBuilder AddTransient<TImpl>(this ContainerBuilder builder)
            where TImpl : class
        {
            builder.RegisterType<TImpl>().AsSelf().InstancePerDependency();
            return builder;
        }

        public static ContainerBuilder AddScoped<TImpl>(this ContainerBuilder builder)
            where TImpl : class
        {
            builder.RegisterType<TImpl>().AsSelf().InstancePerLifetimeScope();
            return builder;
        }
    }
}
