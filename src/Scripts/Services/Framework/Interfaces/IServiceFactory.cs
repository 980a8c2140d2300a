/*
 * Factory contract that builds a service of type T from a BaseServiceLoader and reports a Type.
 */
using System;

namespace QuameVio.Frameworks {
	public interface IServiceFactory<T> where T : IService {
		T CreateService(BaseServiceLoader serviceLoader);
		Type GetServiceType();
	}
}
