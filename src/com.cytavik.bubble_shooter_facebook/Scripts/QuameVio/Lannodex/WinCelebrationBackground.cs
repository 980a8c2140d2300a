/*
 * Plays the win celebration. While enabled it listens to the game initializer, and each time a
 * BubbleShooter is created it hooks that instance's WinEventStart. On a win it destroys any
 * previous effect and instantiates the win effect prefab under this transform at the local origin
 * with unit scale. It then sets the scrim animator's on parameter.
 */
using QuameVio.BubbleShooter;
using UnityEngine;

namespace QuameVio.Lannodex
{
    public class WinCelebrationBackground : MonoBehaviour
    {
        [SerializeField]
        private MivilinGameInitializer m_gameInitializer;
        [SerializeField]
        private Animator m_scrimAnimator;
        [SerializeField]
        private GameObject m_winEffectPrefab;


        [SerializeField]
        private string m_scrimOnParameter = "on";

        private QuameVio.BubbleShooter.BubbleShooter m_bubbleShooter;

        private GameObject m_existingEffect;

        private void OnEnable()
        {
            m_gameInitializer.BubbleShooterInstantiated += HandleBubbleShooterInstantiated;
        }

        private void OnDisable()
        {
            m_gameInitializer.BubbleShooterInstantiated -= HandleBubbleShooterInstantiated;
        }

        private void HandleBubbleShooterInstantiated(QuameVio.BubbleShooter.BubbleShooter newBubbleShooter)
        {
            this.m_bubbleShooter = newBubbleShooter;
            // Removing before adding keeps a single subscription if the same instance is reported
            // twice.
            this.m_bubbleShooter.WinEventStart -= this.HandleWinEventStart;
            this.m_bubbleShooter.WinEventStart += this.HandleWinEventStart;
        }

        private void OnDestroy()
        {
            // On destroy, this unhooks the win event from the stored shooter; the initializer
            // subscription is dropped in OnDisable.
            if(this.m_bubbleShooter != null)
            {
                this.m_bubbleShooter.WinEventStart -= this.HandleWinEventStart;
            }
        }

        private void HandleWinEventStart()
        {
            DestroyExistingEffect();
            InstantiateEffect();
            TurnOnScrim();
        }

        private void TurnOnScrim()
        {
            m_scrimAnimator.SetBool(m_scrimOnParameter, true);
        }

        private void InstantiateEffect()
        {
            m_existingEffect = Object.Instantiate(m_winEffectPrefab, this.transform);
            m_existingEffect.transform.localScale = Vector3.one;
            m_existingEffect.transform.localPosition = Vector3.zero;
        }

        private void DestroyExistingEffect()
        {
            if (m_existingEffect != null)
            {
                Object.Destroy(m_existingEffect);
                m_existingEffect = null;
            }
        }
    }
}
