/*
 * Fills a level-info popup from a level's data and up to two mission items.
 * UpdateLevelInfoPopupData first shows the portrait that matches superMivilinId. It then sets the
 * title and subtitle from the game mode, and fills each mission slot with a sprite and a quantity
 * label. If the first item has no sprite under Resources, the slot is treated as an NPC rescue and
 * shows a count of one with a trapped or bubble icon. Every intro and outro hook refreshes the
 * booster inventory counts before running the base handling.
 */
using UnityEngine;
using UnityEngine.UI;

using QuameVio.BubbleShooter;
using QuameVio.ExampleProject;
using QuameVio.Frameworks.Localization;

using BS = QuameVio.BubbleShooter;
using EP = QuameVio.ExampleProject;

namespace QuameVio.Lannodex
{
	public class MivilinLevelInfoPopup : LevelInfoPopup 
	{
		[SerializeField] private Text m_gameModeTitleText;
		[SerializeField] private Text m_gameModeSubText;
		[SerializeField] private LevelInfoBoosterHud m_boosterHud;
		[SerializeField] private GameObject m_mission1Object;
		[SerializeField] private GameObject m_mission2Object;
		[SerializeField] private Image m_missionItemImage1;
		[SerializeField] private Text m_missionItemProgress1;
		[SerializeField] private Image m_missionItemImage2;
		[SerializeField] private Text m_missionItemProgress2;
		[SerializeField] private IconDatabase m_iconDatabase;
		[SerializeField] private MissionDatabase m_missionDatabase;
		[SerializeField] private MivilinDatabase m_mivilinDatabase;

		[SerializeField] private GameObject m_clearAllBubblesImage;
		[SerializeField] private Image m_smurfetteImage;
		[SerializeField] private Image m_heftyImage;
		[SerializeField] private Image m_brainyImage;
		[SerializeField] private Image m_clumsyImage;

		[SerializeField] private GameObject m_mivilinCollectTitleTextObject;

		private bool m_dirty = false;
		private CollectionNpcAnimationLoader m_animLoader;
		private CollectNpcAnimController m_mivilinAnim = null;

		private ItemProgress[] m_items;
		private LannodexLevelData m_levelData;


		public LevelInfoBoosterHud boosters
		{
			get
			{
				return m_boosterHud;
			}
		}

		private void Awake()
		{
			m_animLoader = new CollectionNpcAnimationLoader(this);
		}

		public void UpdateLevelInfoPopupData( ItemProgress[] items, LannodexLevelData lData )
		{
			string gmode = lData.gameMode;
			// Set only for the boss modes, where it stops the generic collect title from replacing
			// the boss title when the first item's sprite is missing.
			bool isItASpecialNpc = false;

			PickSuperMivilinImage(lData);

			// Hidden by default; it is shown below only when the first item falls back to the
			// temporary icon outside boss modes.
			m_mivilinCollectTitleTextObject.SetActive(false);

			// gameMode is compared with the enum member's name as a string. A mode that matches
			// none of these branches leaves the title texts and the clear-all image as the
			// previous call set them.
			if ( gmode == GameMode.PopBubbles.ToString())
			{
				m_gameModeSubText.text = Localization.GetText("Clear_All_Bubbles_Subtext");
				m_gameModeTitleText.text = Localization.GetText("Clear_All_Bubbles_Title");
				m_clearAllBubblesImage.SetActive(true);
			}
			else if ( gmode == GameMode.RescueMivilin.ToString())
			{
				m_gameModeSubText.text = Localization.GetText("Collect_Items_Subtext");
				m_gameModeTitleText.text = Localization.GetText("Collect_Items_Title");
				m_clearAllBubblesImage.SetActive(false);
			}
			else if ( gmode == GameMode.BossWithNpc.ToString() || gmode == GameMode.BossOnly.ToString() )
			{
				isItASpecialNpc = true;
				m_gameModeSubText.text = Localization.GetText("Boss_Mode_Subtext");
				m_gameModeTitleText.text = Localization.GetText("Boss_Mode_Title");
				m_clearAllBubblesImage.SetActive(false);
			}
				
			if ( items != null && items.Length >= 1 )
			{
				if ( !string.IsNullOrEmpty( items[0].stringId ) )
				{
					bool usedTempIcon = false;

					m_mission1Object.SetActive(true);

					string path1 = "MissionItemSprites/" + items[0].stringId;
					Sprite imageSprite1 = Resources.Load<Sprite>(path1);
					if ( imageSprite1 == null )
					{
						Debug.LogWarning( "MivilinLevelInfoPopup : Received a null sprite at " + path1 + " . Loading a temp icon for now.");
						// A missing sprite is how this slot recognises an NPC item, and this flag
						// switches ShowFirstMainProgressBar to its NPC branch.
						usedTempIcon = true;

						if( !isItASpecialNpc )
						{
							Debug.LogWarning("***** Sam ***** Currently changed to just say collect since we don't have text for each smecial character(animals).", this);
							m_gameModeSubText.text = string.Empty;
							m_gameModeTitleText.text = string.Empty;
							m_mivilinCollectTitleTextObject.SetActive(true);
						}

						imageSprite1 = Resources.Load<Sprite>("MissionItemSprites/Unknown");
					}
					
					// ShowFirstMainProgressBar then replaces this with an icon-database sprite.
					// The Unknown sprite stays only when the NPC id is missing from the NPC
					// database.
					m_missionItemImage1.sprite = imageSprite1;
					this.ShowFirstMainProgressBar(items[0], usedTempIcon);
				}
				else
				{
					m_mission1Object.SetActive(false);
				}
			}
			else
			{
				m_mission1Object.SetActive(false);
			}

			if ( items != null && items.Length >= 2 )
			{
				if ( !string.IsNullOrEmpty( items[1].stringId ) )
				{
					m_mission2Object.SetActive(true);

					string path2 = "MissionItemSprites/" + items[1].stringId;
					Sprite imageSprite2 = Resources.Load<Sprite>(path2);
					if ( imageSprite2 == null )
					{
						Debug.LogWarning( "MivilinLevelInfoPopup : Received a null sprite at " + path2 + " . Loading a temp icon for now.");
						imageSprite2 = Resources.Load<Sprite>("MissionItemSprites/Unknown");
					}

					// ShowSecondMainProgressBar overwrites this right away with the icon
					// database's sprite for the same id.
					m_missionItemImage2.sprite = imageSprite2;
					this.ShowSecondMainProgressBar(items[1]);
				}
				else
				{
					m_mission2Object.SetActive(false);
				}
			}
			else
			{
				m_mission2Object.SetActive(false);
			}
		}

		private void PickSuperMivilinImage(LannodexLevelData lData)
		{
			// Each portrait is shown only on an exact id match, so at most one is active. An id
			// that matches none hides all four and logs an error.
			m_brainyImage.gameObject.SetActive( lData.superMivilinId == "BrainyMivilin" );
			m_clumsyImage.gameObject.SetActive( lData.superMivilinId == "ClumsyMivilin" );
			m_smurfetteImage.gameObject.SetActive( lData.superMivilinId == "Smurfette" );
			m_heftyImage.gameObject.SetActive( lData.superMivilinId == "HeftyMivilin" );

			if( !m_brainyImage.gameObject.activeSelf && !m_clumsyImage.gameObject.activeSelf && !m_smurfetteImage.gameObject.activeSelf && !m_heftyImage.gameObject.activeSelf )
			{
				LogIt.Error("MivilinLevelInfoPopup", "Could not find a super mivilin image for " + lData.superMivilinId);
			}
		}

		private void ShowFirstMainProgressBar(ItemProgress ip, bool isItAMivilin = false)
		{
			if( !isItAMivilin )
			{
				// Example: a totalQuantity of 12 gives the label x12.
				m_missionItemProgress1.text = "x" + ip.totalQuantity;
				m_missionItemImage1.sprite = m_iconDatabase.GetIcon(ip.stringId);
			}
			else
			{
				MivilinData sd;

				if( m_mivilinDatabase.TryGetData(ip.stringId, out sd) )
				{
					m_missionItemProgress1.text = "x" + 1;
					// Example: with levelIndex 4 the trapped marker is used only for an NPC whose
					// requiredLevelNumberCompleted is 5; any other value gets the plain bubble
					// icon.
					if( (this.levelIndex + 1) == sd.requiredLevelNumberCompleted )
					{
						Sprite trappedMarker = m_iconDatabase.GetIcon("trapped"+ip.stringId);

						// Uses Unity's object truth test, so a null or destroyed sprite falls back
						// to the generic bubble icon.
						if(trappedMarker)
						{
							m_missionItemImage1.sprite = trappedMarker;
						}
						else
						{
							m_missionItemImage1.sprite = m_iconDatabase.GetIcon("mivilinBubble");
						}
					}
					else
					{
						m_missionItemImage1.sprite = m_iconDatabase.GetIcon("mivilinBubble");
					}
				}
				else
				{
					// When the lookup fails, the label and sprite keep the values they had before
					// this call.
					LogIt.Error("MivilinLevelInfoPopup", " MivilinDatabase does not contain information about :" + ip.stringId);
				}
			}
		}

		private void ShowSecondMainProgressBar(ItemProgress ip)
		{
			m_missionItemProgress2.text = "x" + ip.totalQuantity;
			m_missionItemImage2.sprite = m_iconDatabase.GetIcon(ip.stringId);
		}
		

		protected override void OnIntroEnd()
		{
			this.boosters.UpdateInventoryCount();
			base.OnIntroEnd();
		}

		protected override void OnIntroStart()
		{
			// Remembered booster toggles are consumed only when the intro starts, after the counts
			// have been refreshed.
			this.boosters.UpdateInventoryCount();
			this.boosters.ConsumeRememberedToggles();
			base.OnIntroStart();
		}

		protected override void OnOutroEnd()
		{
			this.boosters.UpdateInventoryCount();
			base.OnOutroEnd();
		}

		protected override void OnOutroStart()
		{
			this.boosters.UpdateInventoryCount();
			base.OnOutroStart();
		}
	}
}
