/*
 * Supplies the Facebook service to the service loader. Anything in s_service that is not a
 * BaseFacebookService is replaced with a new one, and InitService is called on it before it is
 * returned.
 */
using System;
using Facebook.Unity;
using UnityEngine;

namespace QuameVio.Frameworks
{
	public class FacebookServiceFactory : MonoBehaviour, IServiceFactory<IService> 
	{
		#region Public Members
		public IFacebookService s_service = null;
		
		public IService CreateService(BaseServiceLoader serviceLoader )
		{
			Override ();

			if (s_service == null) 
			{
				LogIt.Error("FacebookServiceFactory", "Unable to find FacebookService.");
			}
			s_service.InitService();
			return s_service;
		}
		
		public Type GetServiceType()
		{
			return typeof(IFacebookService);
		}
		#endregion

		#region Private Methods

		private void Override ()
		{
			if( !(s_service is BaseFacebookService) )
			{
				s_service = new BaseFacebookService ();
			}
		}
		#endregion
	}
}
