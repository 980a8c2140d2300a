/*
 * Boss health display. SetUp shows the HUD, boss image and life meters only when the shooter is a
 * BossBubbleShooter, and resets every meter to full. It then subscribes to BossLifeChanged so each
 * change sets all meters to the new value. Begin and Finish start or finish each meter and toggle
 * the boss image; Finish also hides the HUD.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
    public class BossHud : MonoBehaviour
    {
        [SerializeField]
        private BubbleShooter.UIImagerFillMeter[] m_bossLifeMeters;
        [SerializeField]
        private Image m_bossImage;

        public void SetUp( BubbleShooter.BubbleShooter bubbleShooter )
        {
            var bossBubbleShooter = bubbleShooter as BossBubbleShooter;
            // A non-boss shooter fails the cast, giving null, and hides everything below.
            bool showMeter = bossBubbleShooter != null;

            for (int meter = 0; meter < m_bossLifeMeters.Length; meter++)
            {
                if (m_bossLifeMeters[meter] == null) 
                {
                    // Null slots are logged with the frame number and skipped.
                    Debug.LogWarning ( Time.frameCount + " BossHud had a null m_bossLifeMeters[" + meter + "]");
                    continue;
                }
                m_bossLifeMeters[meter].gameObject.SetActive( showMeter );
                m_bossLifeMeters[meter].SetInitialValue( 1.0f );
                m_bossLifeMeters[meter].fillAmount = 1.0f;

            }

            m_bossImage.gameObject.SetActive( showMeter );
            
            if (showMeter)
            {
                // Each SetUp call with a boss shooter adds one subscription.
                bossBubbleShooter.BossLifeChanged += HandleBossLifeChanged;
            }

            this.gameObject.SetActive( showMeter );
        }

        public void HandleBossLifeChanged( float newBossLife )
        {
            for (int index = 0; index < m_bossLifeMeters.Length; index++)
            {
                // The value is used directly as fill, so 1.0 (set in SetUp) means full and 0
                // empty.
                m_bossLifeMeters[index].fillAmount = newBossLife;
            }
        }

        internal void Finish()
        {
            for (int index = 0; index < m_bossLifeMeters.Length; index++)
            {
                m_bossLifeMeters[index].Finish();
            }
            
            // Disables only the Image component; Begin re-enables it.
            m_bossImage.enabled = false;

            this.gameObject.SetActive( false );
        }
        internal void Begin()
        {
            for (int index = 0; index < m_bossLifeMeters.Length; index++)
            {
                m_bossLifeMeters[index].Begin ();
            }
            
            m_bossImage.enabled = true;
        }
    }
}
