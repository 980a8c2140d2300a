/*
 * Holds the map's location anchors and a banner with text. GetLocationTransform both returns the
 * anchor for a location name and sets the banner text to that name's localized text. The banner
 * can be hidden with ResetMap or faded in over time with DoFadeIn.
 */
using System.Collections;
using QuameVio.BubbleShooter;
using QuameVio.Frameworks.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
	public class MivilinMapLocations : MonoBehaviour
	{
		[SerializeField]
		private RectTransform m_mivilinVillageLocation;
		[SerializeField]
		private RectTransform m_gargamelCastleLocation;
		[SerializeField]
		private RectTransform m_forbiddenFlowerPatchLocation;
		[SerializeField]
		private RectTransform m_rabbitWarrenLocation;
		[SerializeField]
		private RectTransform m_smurfyGroveLocation;
		[SerializeField]
		private RectTransform m_dragonFlyDenLocation;

		public RectTransform mivilinMap;
		public Image banner;
		public Text bannerText;

		public void ResetMap()
		{
			SetAlpha(0f);
		}

		/// <summary>
		/// Changes only the alpha of the banner and its text, keeping their colors.
		/// </summary>
		private void SetAlpha(float alpha)
		{
			var color = banner.color;
			color.a = alpha;
			banner.color = color;

			color = bannerText.color;
			color.a = alpha;
			bannerText.color = color;					
		}

		public void DoFadeIn(float fadeTime)
		{
			SetAlpha(0f);
			StartCoroutine(FadeInOverTime(fadeTime));
		}

		/// <summary>
		/// Linear fade: with fadeTime 2, alpha is 0 on the first frame and about 0.5 after one
		/// second. The do-while runs at least once, and the final SetAlpha guarantees full opacity
		/// at the end.
		/// </summary>
		IEnumerator FadeInOverTime(float fadeTime)
		{
			float timer = 0f;
			do 
			{
				SetAlpha(Mathf.Clamp01(timer/fadeTime));
				yield return new WaitForEndOfFrame();
				timer += Time.deltaTime;
			} while(timer < fadeTime);
			SetAlpha(1f);
		}

		/// <summary>
		/// Four exact names select their own anchors; any other id, including a null or misspelled
		/// one, returns the village anchor.
		/// </summary>
		public RectTransform GetLocationTransform(string locId)
		{
			bannerText.text = Localization.GetText(locId);

			if (locId == "Gargamel's Castle")
			{
				return m_gargamelCastleLocation;
			}
			else if (locId == "Forbidden Flower Patch")
			{
				return m_forbiddenFlowerPatchLocation;
			}
			else if (locId == "Glow Bunny Underpass")
			{
				return m_rabbitWarrenLocation;
			}
			else if (locId == "Dragonfly Den")
			{
				return m_dragonFlyDenLocation;
			}
			else
			{
				return m_mivilinVillageLocation;
			}
		}
	}
}
