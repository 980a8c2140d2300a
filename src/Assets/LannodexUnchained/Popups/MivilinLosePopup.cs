/*
 * Lose popup that lights one heart image per remaining heart and plays an optional non-looping
 * sting clip when its intro starts.
 */
using UnityEngine;
using UnityEngine.UI;


namespace QuameVio.Lannodex
{
	public class MivilinLosePopup : BubbleShooter.ConfirmCancelPopup
	{
		[SerializeField] public Image[] m_heartSprites;
		[SerializeField] public AudioClip m_loseMusic;

		int m_heartCount;

		public int heartCount 
		{
			get { return m_heartCount; }
			set 
			{
				// Every slot is recoloured on each set. Example: with 5 images and a count of 2,
				// slots 0 and 1 turn white and slots 2 to 4 turn black; any count at or above the
				// array length lights them all.
				m_heartCount = value;

				for ( int i = 0; i < m_heartSprites.Length; i++ )
				{
					m_heartSprites[i].color = i < m_heartCount ? Color.white : Color.black;
				}
			}
		}

		protected override void OnIntroStart()
		{
			base.OnIntroStart();

			if( m_loseMusic != null )
			{
				AudioClipConfiguration loseConfig = new AudioClipConfiguration
				{
					loop = false,
					isSting = true
				};

				int loseMusId;

				AudioManager.instance.PlaySoundEffect(m_loseMusic, loseConfig, out loseMusId);
			}

		}
	}
}
