/*
 * Save service for PlayerData; each new save is a fresh PlayerData.newPlayerData starting with
 * five hearts.
 */
using QuameVio.BubbleShooter;
using UnityEngine;

namespace QuameVio.ExampleProject
{
	public class SaveService : BaseSaveService<PlayerData>
	{
		public override PlayerData GetNewSave()
		{
            return PlayerData.newPlayerData;
		}
	}
}
