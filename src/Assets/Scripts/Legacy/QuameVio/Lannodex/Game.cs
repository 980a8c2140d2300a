/*
 * Shared base for playable games. Init binds the popup service and the HUD, then hands the level
 * data to the base setup. InitializeHUD wires the HUD to the bubble shooter. StartGame starts
 * play, passes the current bonus mission offer to the shooter and shows the HUD. Subclasses supply
 * the shooter and the win, lose and pause reactions.
 */
using System;
using QuameVio.BubbleShooter;
using QuameVio.Lannodex;
using UnityEngine;

namespace QuameVio.ExampleProject
{
	public abstract class Game : BaseGame, IInstaniateBubbleShooter
	{
		public event Action<BubbleShooter.BubbleShooter> BubbleShooterInstantiated;

		public LannodexGameplayHud hud
		{
			get;
			private set;
		}

		[SerializeField] protected BubbleShooter.BubbleShooter bubbleShooterPrefab;
		protected PopupService popupService;

		protected void AnnounceBubbleShooterInstantiated(BubbleShooter.BubbleShooter bs)
		{
			// A delegate with no subscribers is null, so the check avoids invoking null.
			if (BubbleShooterInstantiated != null)
			{
				BubbleShooterInstantiated(bs);
			}
		}

		public virtual void Init(ILevelData lData, PopupService popupService, LannodexGameplayHud hud)
		{

			Debug.Log("Game.Init(PopupService, Camera)");
			this.popupService = popupService;
			this.hud = hud;
			Init(lData);
		}

		protected override BaseGameplayHUD InitializeHUD()
		{
			// A missing HUD is logged and null is returned rather than throwing here.
			if (hud == null)
			{
				LogIt.Error("Game", "Game.InitialiseHUD has a null hud");
			}
			else
			{
				hud.Init(bubbleShooter);
			}
			return hud;
		}

		protected override void StartGame()
		{
			bubbleShooter.StartGame();

			//track bonus mission from popup
			var bonusMissionService = popupService.GetComponent<BonusMissionService>();

			// BonusMissionService is looked up on the same GameObject as the popup service. The
			// shooter must be a LannodexBubbleShooter for the call below.
			var bonusMission = bonusMissionService.GetMissionOffer();

			(bubbleShooter as LannodexBubbleShooter).TrackBonusMission(bonusMission);

			gameplayHud.isOn = true;
		}
	}
}
