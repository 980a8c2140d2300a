/*
 * Base class for the Collection PlayMaker actions. It gives them shared services and scene objects
 * through protected properties that all read one CollectionFsmReferences component. Awake looks
 * that component up only on the FSM's owner. FindFsmReferences also falls back to a scene-wide
 * search. The properties do no lookup of their own, so they can be used only after one of these
 * has found the component.
 */
using HutongGames.PlayMaker;
using UnityEngine;
// ReSharper disable InconsistentNaming

namespace QuameVio.Lannodex
{
	//##########################################################
	/// <summary>
	/// Base action for all actions that interact with a level
	/// </summary>
	public abstract class CollectionAction : FsmStateAction
	{
        /// <summary>
        /// Set once found and never replaced, since both lookups run only while it is null.
        /// </summary>
        private CollectionFsmReferences m_fsmReferences;

        protected IMissionService missionService
        {
            get { return m_fsmReferences.missionService; }
        }

        protected QuameVio.BubbleShooter.PopupService popupService
        {
            get { return m_fsmReferences.popupService; }
        }

        protected CollectionHudManager hud
        {
            get { return m_fsmReferences.hud; }
        }

        protected LannodexSaveService saveService
        {
            get { return m_fsmReferences.saveService; }
        }

        protected CinematicDatabase cinematicDatabase
        {
            get { return m_fsmReferences.cinematicDatabase; }
        }

        protected MivilinDatabase mivilinDatabase
        {
            get { return m_fsmReferences.mivilinDatabase;}
        }

        protected CollectionController collectionController
        {
            get { return m_fsmReferences.collectionController; }
        }

        protected BonusMissionService bonusMissionService
        {
            get { return m_fsmReferences.bonusMissionService; }
        }

        protected QuameVio.ExampleProject.HeartService heartService
        {
            get { return m_fsmReferences.heartService; }
        }

        protected MivilinInventory coinInventory
        {
            get { return m_fsmReferences.coinInventory; }
        }

        protected PlacematPresenter placematPresenter
        {
            get { return m_fsmReferences.placematPresenter; }
        }

        protected BoosterDatabase boosterDatabase
        {
            get { return m_fsmReferences.boosterDatabase; }
        }

        protected CoinMineController coinMineController
        {
            get { return m_fsmReferences.coinMineController; }
        }

        //New for cards
        protected RectTransform cardContainerTransform
        {
            get { return m_fsmReferences.cardContainerTransform; }
        }

        public override void Awake()
        {
            base.Awake();
            // Leaves the reference null when there is no owner or the owner has no
            // CollectionFsmReferences; subclasses can call FindFsmReferences to try again.
            if (m_fsmReferences == null && Owner != null)
            {
                m_fsmReferences = Owner.GetComponent<CollectionFsmReferences>();
            }
        }


        protected void FindFsmReferences()
        {
            if (m_fsmReferences == null && Owner != null)
            {
                m_fsmReferences = Owner.GetComponent<CollectionFsmReferences>();
            }
            if(m_fsmReferences == null)
            {
                // Last resort when the owner has no references component: takes the first
                // CollectionFsmReferences that FindObjectOfType returns from the loaded scenes.
                m_fsmReferences = GameObject.FindObjectOfType<CollectionFsmReferences>();
            }
        }
	}
}
