using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.Frameworks {
	/// <summary>
	/// Creates the services of its GameObject: every IServiceFactory component on it (or its children) is asked once,
	/// on Awake, for its service, which is then kept under the factory's service type.
	/// </summary>
	public class BaseServiceLoader : MonoBehaviour {
		#region Private Members
		private readonly Dictionary<Type, IService> m_services = new Dictionary<Type, IService>();
		#endregion

		#region Public Methods
		/// <summary>The service created for the type T (e.g. IPurchaseService), or null when no factory made one.</summary>
		public T GetService<T>() where T : class, IService {
			IService service;
			m_services.TryGetValue(typeof(T), out service);
			return service as T;
		}
		#endregion

		#region Private Methods
		protected virtual void Awake() {
			foreach (MonoBehaviour behaviour in GetComponentsInChildren<MonoBehaviour>(true)) {
				IServiceFactory<IService> factory = behaviour as IServiceFactory<IService>;
				if (factory == null) {
					continue;
				}

				IService service = factory.CreateService(this);
				if (service == null) {
					LogIt.Error(this, "The factory " + behaviour.GetType().Name + " made no service.");
					continue;
				}
				m_services[factory.GetServiceType()] = service;
			}
		}
		#endregion
	}
}
