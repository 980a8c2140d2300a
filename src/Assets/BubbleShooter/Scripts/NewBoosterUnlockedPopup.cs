/*
 * Fills a confirmation popup with the image and localized name of a newly unlocked booster.
 * Sprites assigned in the inspector are gathered into a lookup on first use. UpdateInfo then looks
 * up both the sprite and a localization key by booster type. Five booster types are covered. For
 * any other type it logs errors, leaves the previous image in place and shows the enum name as the
 * text.
 */
using System.Collections.Generic;
using QuameVio.BubbleShooter;
using QuameVio.Frameworks.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
	public class NewBoosterUnlockedPopup : ConfirmPopup
	{
		[SerializeField]
		private Text m_boosterText;

		[SerializeField]
		private Image m_boosterImage;

		[SerializeField]
		private Sprite m_rainbowBoosterSprite;

		[SerializeField]
		private Sprite m_aimLineBoosterSprite;

		[SerializeField]
		private Sprite m_queueExtendBoosterSprite;

		[SerializeField]
		private Sprite m_superFillBoosterSprite;

		[SerializeField]
		private Sprite m_moreBubblesBoosterSprite;

		/// <summary>
		/// Built lazily by Init from the serialized sprite fields, and null until the first
		/// UpdateInfo call.
		/// </summary>
		private Dictionary<BoosterType, Sprite> m_sprites;

		private static readonly Dictionary<BoosterType, string> L10N_KEYS = new Dictionary<BoosterType, string>
		{
			{
				BoosterType.Aimline,
				"Booster - Aimline - Name"
			},
			{
				BoosterType.RainbowBubble,
				"Booster - Rainbow Bubble - Name"
			},
			{
				BoosterType.QueueExtend,
				"Booster - Queue Extend - Name"
			},
			{
				BoosterType.SuperFill,
				"Booster - Super Fill - Name"
			},
			{
				BoosterType.MoreBubbles,
				"Booster - More Bubbles - Name"
			}
		};

		/// <summary>
		/// Fills the map once per instance; later calls see a non-null map and return at once.
		/// </summary>
		private void Init()
		{
			if (m_sprites == null)
			{
				m_sprites = new Dictionary<BoosterType, Sprite>(5);
				m_sprites[BoosterType.Aimline] = m_aimLineBoosterSprite;
				m_sprites[BoosterType.RainbowBubble] = m_rainbowBoosterSprite;
				m_sprites[BoosterType.QueueExtend] = m_queueExtendBoosterSprite;
				m_sprites[BoosterType.SuperFill] = m_superFillBoosterSprite;
				m_sprites[BoosterType.MoreBubbles] = m_moreBubblesBoosterSprite;
			}
		}

		public void UpdateInfo(BoosterType boosterType)
		{
			Init();
			Sprite value;
			// A type whose entry exists but whose sprite field is unassigned is treated like a
			// missing one: the error is logged and the image is left unchanged.
			if (m_sprites.TryGetValue(boosterType, out value) && value != null)
			{
				m_boosterImage.sprite = value;
			}
			else
			{
				LogIt.ErrorFormat("NewBoosterUnlockedPopup", "{0} sprite is missing.", boosterType.ToString());
			}
			string value2;
			if (L10N_KEYS.TryGetValue(boosterType, out value2))
			{
				m_boosterText.text = Localization.GetText(value2);
			}
			else
			{
				LogIt.ErrorFormat("NewBoosterUnlockedPopup", "Localization key for {0} is missing.", boosterType.ToString());
				// Falls back to the raw enum name so the label does not keep showing the previous
				// booster's name.
				m_boosterText.text = boosterType.ToString();
			}
		}
	}
}
