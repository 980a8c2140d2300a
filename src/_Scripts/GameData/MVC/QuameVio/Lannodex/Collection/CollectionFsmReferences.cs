/*
 * Holds the scene's service, database and presenter references for the collection flow. Each is
 * set through a serialized private field and read through a get-only property. Nothing here
 * assigns or changes them, so a reference left empty in the inspector reads as null.
 */
using UnityEngine;
using QuameVio;
using QuameVio.BubbleShooter;
using QuameVio.ExampleProject;

namespace QuameVio.Lannodex {
   public class CollectionFsmReferences : MonoBehaviour {
   #pragma warning disable
	[SerializeField] MissionService m_missionService;
	/// <summary>
	/// Exposed as the IMissionService interface, while the serialized field holds the concrete
	/// MissionService.
	/// </summary>
	public IMissionService missionService	{ get {return m_missionService;} }

	[SerializeField] PopupService m_popupService;
	public PopupService popupService { get {return m_popupService;} }

	[SerializeField] CollectionHudManager m_hud;
	public CollectionHudManager hud { get {return m_hud;} }
	
	[SerializeField] LannodexSaveService m_saveService;
	public LannodexSaveService saveService { get {return m_saveService;} }

	[SerializeField] CinematicDatabase m_cinematicDatabase;
	public CinematicDatabase cinematicDatabase { get { return m_cinematicDatabase; } }

	[SerializeField] MivilinDatabase m_mivilinDatabase;
	public MivilinDatabase mivilinDatabase { get { return m_mivilinDatabase; } }

	[SerializeField] CollectionController m_collectionController;
	public CollectionController collectionController { get { return m_collectionController; } }

	[SerializeField] BonusMissionService m_bonusMissionService;
	public BonusMissionService bonusMissionService { get { return m_bonusMissionService; } }

	[SerializeField] RectTransform m_cardContainerTransform;
	public RectTransform cardContainerTransform { get { return m_cardContainerTransform; } }

	[SerializeField] HeartService m_heartService;
	public HeartService heartService { get { return m_heartService; } }

	/// <summary>
	/// The coin inventory has the MivilinInventory type, the same type DailyGiftAction reads coin
	/// quantities from.
	/// </summary>
	[SerializeField] MivilinInventory m_coinInventory;
	public MivilinInventory coinInventory { get { return m_coinInventory; } }

	[SerializeField] PlacematPresenter m_placematPresenter;
	public PlacematPresenter placematPresenter { get { return m_placematPresenter; } }

	[SerializeField] BoosterDatabase m_boosterDatabase;
	public BoosterDatabase boosterDatabase { get { return m_boosterDatabase; } }

	[SerializeField] CoinMineController m_coinMineController;
	public CoinMineController coinMineController { get { return m_coinMineController; } }
	#pragma warning restore
   }
}
