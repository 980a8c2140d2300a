/*
 * Links six CounterAttackPlaceable panels to the bossCounterAttacks array of the level being
 * edited. When the LannodexLevelEditor on the same GameObject raises LoadEvent, each panel is
 * shown its slot. When a panel announces a change, its matching handler stores the setting at the
 * same index. If the level has no array, one is created holding six default settings.
 */
using UnityEngine;
using QuameVio.BubbleShooter;

namespace QuameVio.Lannodex {
    public class CounterAttackPresenter : MonoBehaviour {

        #region Local Members

        #region Serializable
        /// <summary>
        /// Panel zero maps to bossCounterAttacks[0], panel one to [1], and so on up to five.
        /// </summary>
        [SerializeField] private CounterAttackPlaceable m_counterAttackPlaceableZero;
        [SerializeField] private CounterAttackPlaceable m_counterAttackPlaceableOne;
        [SerializeField] private CounterAttackPlaceable m_counterAttackPlaceableTwo;
        [SerializeField] private CounterAttackPlaceable m_counterAttackPlaceableThree;
        [SerializeField] private CounterAttackPlaceable m_counterAttackPlaceableFour;
        [SerializeField] private CounterAttackPlaceable m_counterAttackPlaceableFive;
        #endregion

        /// <summary>
        /// Found on the same GameObject in Awake, which runs before OnEnable subscribes to its
        /// LoadEvent.
        /// </summary>
        private LannodexLevelEditor m_levelEditor;

        /// <summary>
        /// Length of a newly created array and the number of panels that read and write it.
        /// </summary>
        private const int maxCounterAttacks = 6;

        #endregion

        #region Event Handlers

        private void Awake() {
            m_levelEditor = GetComponent<LannodexLevelEditor>();
        }

        private void OnEnable() {
            m_counterAttackPlaceableZero.CounterAttackSettingChanged += HandleCounterAttackZero;
            m_counterAttackPlaceableOne.CounterAttackSettingChanged += HandleCounterAttackOne;
            m_counterAttackPlaceableTwo.CounterAttackSettingChanged += HandleCounterAttackTwo;
            m_counterAttackPlaceableThree.CounterAttackSettingChanged += HandleCounterAttackThree;
            m_counterAttackPlaceableFour.CounterAttackSettingChanged += HandleCounterAttackFour;
            m_counterAttackPlaceableFive.CounterAttackSettingChanged += HandleCounterAttackFive;
            m_levelEditor.LoadEvent += HandleLoadEvent;
        }

        /// <summary>
        /// The event argument is ignored; the data is read from m_levelEditor.levelData instead.
        /// </summary>
        private void HandleLoadEvent(ILevelData loadingData) {
            Debug.Log("Saw that level was loaded.");
            var lannodexData = m_levelEditor.levelData;
            if (lannodexData.bossCounterAttacks == null) {
                lannodexData.bossCounterAttacks = new CounterAttackSetting[maxCounterAttacks];
            }
            // A length other than six is only logged; the calls below still read slots 0 through
            // 5.
            if (lannodexData.bossCounterAttacks.Length != maxCounterAttacks) {
                Debug.LogError("Should have a maximum of " + maxCounterAttacks + " boss counter attacks.");
            }
            // Slots of a new array are default structs, so those panels show the toggle off and
            // every number as 0.
            m_counterAttackPlaceableZero.Display(lannodexData.bossCounterAttacks[0]);
            m_counterAttackPlaceableOne.Display(lannodexData.bossCounterAttacks[1]);
            m_counterAttackPlaceableTwo.Display(lannodexData.bossCounterAttacks[2]);
            m_counterAttackPlaceableThree.Display(lannodexData.bossCounterAttacks[3]);
            m_counterAttackPlaceableFour.Display(lannodexData.bossCounterAttacks[4]);
            m_counterAttackPlaceableFive.Display(lannodexData.bossCounterAttacks[5]);
        }

        /// <summary>
        /// Mirrors OnEnable so a disabled presenter neither receives panel changes nor refreshes on
        /// level load.
        /// </summary>
        private void OnDisable() {
            m_counterAttackPlaceableZero.CounterAttackSettingChanged -= HandleCounterAttackZero;
            m_counterAttackPlaceableOne.CounterAttackSettingChanged -= HandleCounterAttackOne;
            m_counterAttackPlaceableTwo.CounterAttackSettingChanged -= HandleCounterAttackTwo;
            m_counterAttackPlaceableThree.CounterAttackSettingChanged -= HandleCounterAttackThree;
            m_counterAttackPlaceableFour.CounterAttackSettingChanged -= HandleCounterAttackFour;
            m_counterAttackPlaceableFive.CounterAttackSettingChanged -= HandleCounterAttackFive;
            m_levelEditor.LoadEvent -= HandleLoadEvent;
        }

        private void HandleCounterAttackFive(CounterAttackSetting obj) {
            SetLevelData(5, obj);
        }

        private void HandleCounterAttackFour(CounterAttackSetting obj) {
            SetLevelData(4, obj);
        }

        private void HandleCounterAttackThree(CounterAttackSetting obj) {
            SetLevelData(3, obj);
        }

        private void HandleCounterAttackTwo(CounterAttackSetting obj) {
            SetLevelData(2, obj);
        }

        private void HandleCounterAttackOne(CounterAttackSetting obj) {
            SetLevelData(1, obj);
        }

        private void HandleCounterAttackZero(CounterAttackSetting obj) {
            SetLevelData(0, obj);
        }

        /// <summary>
        /// Writes into the array held by the current level data, creating it first when a change
        /// arrives before a level load supplied one.
        /// </summary>
        private void SetLevelData(int index, CounterAttackSetting obj) {
            var lannodexData = m_levelEditor.levelData;
            if (lannodexData.bossCounterAttacks == null) {
                lannodexData.bossCounterAttacks = new CounterAttackSetting[maxCounterAttacks];
            }
            lannodexData.bossCounterAttacks[index] = obj;
        }
        #endregion
    }
}
