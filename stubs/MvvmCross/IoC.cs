// Stand-in for MvvmCross (not served here): the IoC container with constructor injection.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;

namespace MvvmCross.IoC
{
	public interface IMvxIoCProvider
	{
		T Resolve<T>() where T : class;
		void RegisterSingleton<T>(T instance) where T : class;
		void RegisterSingleton<T>(Func<T> factory) where T : class;
		object IoCConstruct(Type type);
		T IoCConstruct<T>() where T : class;
	}

	/// <summary>
	/// Singletons and types by interface; ILogger&lt;T&gt; is made from the registered ILoggerFactory,
	/// and constructors take the widest public constructor whose parameters all resolve.
	/// </summary>
	public class MvxIoCProvider : IMvxIoCProvider
	{
		readonly Dictionary<Type, Func<object>> _resolvers = new Dictionary<Type, Func<object>>();

		public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

		object Resolve(Type type)
		{
			Func<object> resolver;
			lock (_resolvers)
			{
				_resolvers.TryGetValue(type, out resolver);
			}
			if (resolver != null)
				return resolver();
			if (IsLogger(type))
				return Activator.CreateInstance(typeof(Logger<>).MakeGenericType(type.GetGenericArguments()), Resolve<ILoggerFactory>());
			// An unregistered type throws InvalidOperationException in this stub, unlike
			// MvvmCross, which throws its own MvxIoCResolveException.
			throw new InvalidOperationException($"{type.FullName} is not registered");
		}

		bool CanResolve(Type type)
		{
			lock (_resolvers)
			{
				return _resolvers.ContainsKey(type) || (IsLogger(type) && _resolvers.ContainsKey(typeof(ILoggerFactory)));
			}
		}

		public void RegisterSingleton<T>(T instance) where T : class => Register(typeof(T), () => instance);

		public void RegisterSingleton<T>(Func<T> factory) where T : class
		{
			var lazy = new Lazy<T>(factory);
			Register(typeof(T), () => lazy.Value);
		}

		public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

		public object IoCConstruct(Type type)
		{
			var constructors = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).ToList();
			if (constructors.Count == 0)
				throw new InvalidOperationException($"{type.FullName} has no public constructor");
			var constructor = constructors.FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType) || p.HasDefaultValue))
				?? constructors[0];
			var arguments = constructor.GetParameters()
				.Select(p => !CanResolve(p.ParameterType) && p.HasDefaultValue ? p.DefaultValue : Resolve(p.ParameterType))
				.ToArray();
			return constructor.Invoke(arguments);
		}

		void Register(Type type, Func<object> resolver)
		{
			lock (_resolvers)
			{
				_resolvers[type] = resolver;
			}
		}

		static bool IsLogger(Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ILogger<>);
	}

	public static class MvxIoCProviderExtensions
	{
		public static void LazyConstructAndRegisterSingleton<TInterface>(this IMvxIoCProvider ioc, Func<TInterface> constructor)
			where TInterface : class
		{
			ioc.RegisterSingleton(constructor);
		}

		public static void LazyConstructAndRegisterSingleton<TInterface, TType>(this IMvxIoCProvider ioc)
			where TInterface : class
			where TType : class, TInterface
		{
			ioc.RegisterSingleton<TInterface>(() => ioc.IoCConstruct<TType>());
		}
	}
}
