/*
 * Returns the purchase service assigned in the inspector. When none is assigned, the first call
 * adds a StubPurchaseService component to this GameObject and keeps it, so later calls reuse that
 * stub.
 */
using System;
using UnityEngine;

namespace QuameVio.Frameworks
{
    public class PurchaseServiceFactory : MonoBehaviour, IServiceFactory<IService>
    {
		#region Public Memberss
        public IPurchaseService s_service;

        public IService CreateService(BaseServiceLoader serviceLoader)
        {
			if( s_service == null ) // Not set in inspector
			{
				s_service = this.gameObject.AddComponent<StubPurchaseService>();
			}

			return s_service;
		}

		public Type GetServiceType()
		{
			return typeof(IPurchaseService);
		}

		#endregion
    }
}
