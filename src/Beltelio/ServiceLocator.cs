/*
 * Holds one shared service object per type, for code that cannot hold references to it.
 */
using System;
using System.Collections.Generic;

namespace Beltelio
{
	public static class ServiceLocator
	{
		static readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

		public static void AddService<T>(T service)
		{
			_services[typeof(T)] = service;
		}

		public static T GetService<T>()
		{
			object service;
			_services.TryGetValue(typeof(T), out service);
			return (T)service;
		}
	}
}
