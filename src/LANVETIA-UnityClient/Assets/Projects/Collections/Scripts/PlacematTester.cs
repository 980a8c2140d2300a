/*
 * Pushes a model set in the inspector into a PlacematPresenter on Start, or whenever
 * SendModelToPresenter is called.
 */
using UnityEngine;

namespace QuameVio.Lannodex
{
    public class PlacematTester : MonoBehaviour
    {
        [SerializeField]
        private PlacematPresenter m_presenter;

        [SerializeField]
        private PlacematModel m_model;

        void Start()
        {
            SendModelToPresenter();
        }

        public void SendModelToPresenter()
        {
            // Assigning the model makes the presenter rebuild its NPC objects from it.
            m_presenter.model = m_model;
        }

    }
}
