/*
 * Holds the drawing library's shared settings and services behind a lazily created singleton,
 * Current. Feature flags in FunctionTypes start as EnableFeedBack and are set or cleared bitwise.
 * Services are registered on an Autofac ContainerBuilder through chained RegisterType calls; Build
 * must run before Resolve or the Theme, AccountStorage and HttpService properties, which resolve
 * from the built container once and then reuse the cached result.
 */
using System;
using Autofac;
using Weldalio.DrawLineLib.Define;
using Weldalio.UGC;

namespace Weldalio.DrawLineLib.Interfaces
{
	public class DrawLineControler
	{
		public DrawLineFunctionType FunctionTypes { get; private set; } = DrawLineFunctionType.EnableFeedBack;

		internal ContainerBuilder _builder { get; set; } = new ContainerBuilder();
		internal IContainer _container;

		private IDrawlineTheme _theme;
		private IAccountStorage _accountStorage;
		private IHttpService _httpService;

		/// <summary>
		/// Lazy with its default constructor builds the instance on first use through the public
		/// parameterless constructor, thread-safely.
		/// </summary>
		private static Lazy<DrawLineControler> _instance = new Lazy<DrawLineControler>();

		public static DrawLineControler Current
		{
			get
			{
				return _instance.Value;
			}
		}

		internal IDrawlineTheme Theme
		{
			get
			{
				// A null result is not cached, so the next read resolves again.
				if(_theme == null)
				{
					_theme = Resolve<IDrawlineTheme>();
				}

				return _theme;
			}
		}

		internal IAccountStorage AccountStorage
		{
			get
			{
				if (_accountStorage == null)
				{
					_accountStorage = Resolve<IAccountStorage>();
				}

				return _accountStorage;
			}
		}

		internal IHttpService HttpService
		{
			get
			{
				if (_httpService == null)
				{
					_httpService = Resolve<IHttpService>();
				}

				return _httpService;
			}
		}

		public void AddDrawLineFunctionType(DrawLineFunctionType drawLineFunctionType)
		{
			FunctionTypes |= drawLineFunctionType;
		}

		public void RemoveDrawLineFunctionType(DrawLineFunctionType drawLineFunctionType)
		{
			// Complementing the flag and AND-ing clears only its bits: removing
			// Enable_Drawline_Async (4) from 5 leaves 1, and removing an unset flag changes
			// nothing.
			var temp = (DrawLineFunctionType)~(int)drawLineFunctionType;
			FunctionTypes &= temp;
		}

		/// <summary>
		/// Returns this so registrations can be chained; without isSingleInstance, Autofac's
		/// default gives a new instance per dependency.
		/// </summary>
		public DrawLineControler RegisterType<TType, TInterface>(bool isSingleInstance = false) where TType : TInterface
		{
			var reg = _builder.RegisterType<TType>().As<TInterface>();
			if(isSingleInstance)
			{
				reg.SingleInstance();
			}

			return this;
		}

		public void Build()
		{
			_container = _builder.Build();
		}

		public TInterface Resolve<TInterface>()
		{
			// Each call opens and disposes its own lifetime scope, and Autofac disposes the
			// disposable per-dependency instances that scope created when it ends.
			using (var scope = _container.BeginLifetimeScope())
			{
				return (TInterface)scope.Resolve<TInterface>();
			}
		}
	}
}
