/*
 * Heart replenish timer whose save storage is the serialized LannodexSaveService. The setter casts
 * with as, so assigning any other save type stores null.
 */
using QuameVio.BubbleShooter;
using UnityEngine;
using QuameVio.Lannodex;

namespace QuameVio.ExampleProject
{
	public class HeartService : BaseHeartReplenishTimerService<LannodexPlayerData>
	{
		[SerializeField] QuameVio.Lannodex.LannodexSaveService m_projectSaveService;

		protected override BaseSaveService<LannodexPlayerData> saveService
		{
			get
			{
				return m_projectSaveService;
			}

			set
			{
				m_projectSaveService = value as LannodexSaveService;
			}
		}
	}
}
