/*
 * Each time the collection HUD reports that it is going to gameplay, eases the scroll view back to
 * its centre, (0.5, 0.5) in normalized position. A flag stops a second request from starting an
 * overlapping pan.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace QuameVio.Lannodex
{

    public class PlacematReturnToCenterOnGameplay : MonoBehaviour
    {
        [SerializeField]
        private CollectionHudManager m_hudManager;

        [SerializeField]
        private ScrollRect m_scrollRect;

        private void Awake()
        {
            m_currentlyCentering = false;
        }

        private bool m_currentlyCentering;

        private void OnEnable()
        {
            m_hudManager.GoingToGameplayStarted += HandleGoingToGameplayStarted;
        }

        private void HandleGoingToGameplayStarted()
        {
            // Each event starts a coroutine, but CenterRoutine exits at once while another run
            // holds m_currentlyCentering.
            StartCoroutine(CenterRoutine());
        }

        private IEnumerator CenterRoutine()
        {
            if(m_currentlyCentering)
            {
                yield break;
            }
            m_currentlyCentering = true;
            bool horizontalIsCentered = Mathf.Abs(m_scrollRect.horizontalNormalizedPosition - 0.5f) < 0.0001f;
            bool verticalIsCentered = Mathf.Abs(m_scrollRect.verticalNormalizedPosition - 0.5f) < 0.0001f;
            while (!horizontalIsCentered || !verticalIsCentered)
            {
                // Each frame covers 1.5·deltaTime of the remaining distance; at deltaTime 0.0167
                // that is 2.5%. The loop stops once both axes are within 0.0001 of 0.5.
                m_scrollRect.horizontalNormalizedPosition = Mathf.Lerp(m_scrollRect.horizontalNormalizedPosition, 0.5f, 1.5f * Time.deltaTime);
                m_scrollRect.verticalNormalizedPosition = Mathf.Lerp(m_scrollRect.verticalNormalizedPosition, 0.50f, 1.5f * Time.deltaTime);
                horizontalIsCentered = Mathf.Abs(m_scrollRect.horizontalNormalizedPosition - 0.5f) < 0.0001f;
                verticalIsCentered = Mathf.Abs(m_scrollRect.verticalNormalizedPosition - 0.5f) < 0.0001f;
                yield return null;
            }
            m_currentlyCentering = false;
        }

        private void OnDisable()
        {
            // Resets the flag so a later enable can start centering again.
            m_currentlyCentering = false;
            if(m_hudManager != null)
                m_hudManager.GoingToGameplayStarted -= HandleGoingToGameplayStarted;
        }

    }

}
