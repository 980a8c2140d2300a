using System;
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
	/// <summary>
	/// The SuperMeterHud represents the meter that allows the player to activate the super for Lannodex Saga. 
	/// </summary>
	/// <description>
	/// 	The SuperMeterHud represents the meter that allows the player to activate the super for Lannodex Saga. 
	/// 	You can use SuperMeterHud.superValue to set the meter value.  SuperMeterHud.color will set the color of 
	/// 	the meter and the super the player will activate when the meter is filled.
	/// 
	/// 	The SuperMeterHud also has a button exposed via the MonoBehaviour.Clicked action.  The player can
	/// 	 use this button to activate the super when the meter is fully filled.
	/// </description>
	public class SuperMeterHud : MonoBehaviour
	{
		public event Action Clicked;

		#region INSPECTOR CONTROLS
		[SerializeField]private QuameVio.BubbleShooter.UIImagerFillMeter m_fillMeter;
		[SerializeField]private ParticleSystem m_fullEffect;
		[SerializeField]private Button m_superActivateButton;
		[SerializeField]private Image m_meterOrbImage;
		[SerializeField]private Image m_meterIconImage;
		[SerializeField]private Sprite m_redSprite;
		[SerializeField]private Sprite m_greenSprite;
		[SerializeField]private Sprite m_blueSprite;
		[SerializeField]private Sprite m_yellowSprite;
		[SerializeField]private Sprite m_tealSprite;
		[SerializeField]private Sprite m_purpleSprite;
		[SerializeField]private Sprite m_redIcon;
		[SerializeField]private Sprite m_greenIcon;
		[SerializeField]private Sprite m_blueIcon;
		[SerializeField]private Sprite m_yellowIcon;
		[SerializeField]private Sprite m_tealIcon;
		[SerializeField]private Sprite m_purpleIcon;
		#endregion
		private QuameVio.BubbleShooter.BubbleColorMask m_color;
		private float m_superValue;
		#region MonoBehaviors
		private void Start()
		{
			// The meter starts empty. Setting superValue also stops the full effect and disables
			// the button.
			m_fillMeter.SetInitialValue(0f);			
			superValue = 0f;
		}
				
		public void Click()
		{
			// The click is ignored while SUPER input is locked or nothing listens.
			if(!InputLocker.IsLocked(InputLocker.Inputs.SUPER) && Clicked != null)
			{
				Clicked();
			}
		}
		#endregion

		#region PUBLIC
		/// <summary>
		/// A value that will range from 0-1.  This sets the current super and updates the meter.
		/// </summary>
		public float superValue
		{
			get{ return m_superValue; }
			set
			{
				// Clamped to 0..1, so 1.3 becomes 1 and -0.2 becomes 0. The fill meter updates
				// only on a change, but the effect and button refresh on every set.
				value = Mathf.Clamp(value, 0f, 1f);
				if(value != m_superValue)
				{
					m_superValue = value;
					m_fillMeter.fillAmount = m_superValue;
				}
				EnableOrDisableFullEffect();
				// After clamping, the button is enabled only when the meter is exactly full.
				m_superActivateButton.enabled = (m_superValue >= 1) ? true : false;
			}
		}
		/// <summary>
		/// The super color defines the color of the meter, and the super that will be activated
		/// when the super button is clicked.
		/// </summary>
		public QuameVio.BubbleShooter.BubbleColorMask color
		{
			get{ return m_color; }
			set
			{
				// Colors outside the six super colors are ignored and the previous color stays.
				if(IsValidSuperColor(value))
				{
					m_color = value;
					SetMeterColor(m_color);
				}
			}
		}
		#endregion
		#region HELPER METHODS
		private void SetMeterColor(QuameVio.BubbleShooter.BubbleColorMask meterColor)
		{
			switch(meterColor)
			{
			case QuameVio.BubbleShooter.BubbleColorMask.blue:
				m_meterOrbImage.sprite = m_blueSprite;
				m_meterIconImage.sprite = m_blueIcon;
				break;
			case QuameVio.BubbleShooter.BubbleColorMask.green:
				m_meterOrbImage.sprite = m_greenSprite;
				m_meterIconImage.sprite = m_greenIcon;
				break;
			case QuameVio.BubbleShooter.BubbleColorMask.purple:
				m_meterOrbImage.sprite = m_purpleSprite;
				m_meterIconImage.sprite = m_purpleIcon;
				break;
			case QuameVio.BubbleShooter.BubbleColorMask.red:
				m_meterOrbImage.sprite = m_redSprite;
				m_meterIconImage.sprite = m_redIcon;
				break;
			case QuameVio.BubbleShooter.BubbleColorMask.teal:
				m_meterOrbImage.sprite = m_tealSprite;
				m_meterIconImage.sprite = m_tealIcon;
				break;
			case QuameVio.BubbleShooter.BubbleColorMask.yellow:
				m_meterOrbImage.sprite = m_yellowSprite;
				m_meterIconImage.sprite = m_yellowIcon;
				break;
			// The color setter filters with IsValidSuperColor first, so only direct calls reach
			// this branch.
			default:
				LogIt.Error("SuperMeterHud","Did not recognize color "+meterColor);
				break;
			}
		}

		private bool IsValidSuperColor(QuameVio.BubbleShooter.BubbleColorMask value)
		{
			return value == QuameVio.BubbleShooter.BubbleColorMask.blue
				|| value == QuameVio.BubbleShooter.BubbleColorMask.green
				|| value == QuameVio.BubbleShooter.BubbleColorMask.purple
				|| value == QuameVio.BubbleShooter.BubbleColorMask.red
				|| value == QuameVio.BubbleShooter.BubbleColorMask.teal
				|| value == QuameVio.BubbleShooter.BubbleColorMask.yellow;
		}

		internal void Finish()
		{
			m_fillMeter.Finish();
			m_fullEffect.Stop();
		}
		internal void Begin()
		{
			m_fillMeter.Begin();
			// The meter is reset to zero before superValue, so the new round starts visibly empty.
			m_fillMeter.SetInitialValue(0);
			superValue = 0;
			EnableOrDisableFullEffect();
		}

		private void EnableOrDisableFullEffect()
		{
			// The isPlaying checks keep the particle system from restarting on every value set.
			if(m_superValue >= 1
			   && !m_fullEffect.isPlaying)
			{
				m_fullEffect.Play();
			}
			else if(m_superValue < 1
				    && m_fullEffect.isPlaying)
			{
				m_fullEffect.Stop();
			}
		}
		#endregion
	}
}
