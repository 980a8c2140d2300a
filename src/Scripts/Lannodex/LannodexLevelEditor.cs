/*
 * Extends the shared bubble-shooter level editor with Lannodex-only settings: game mode, super
 * type, quantity and color, boss freeze-ball count, NPC bubble painting and segment separator
 * lines. Each UI widget writes straight into the editor's LannodexLevelData through a handler that
 * Bind subscribes and Unbind removes. Load runs the other way: it copies a loaded
 * LannodexLevelData field by field into the level data being edited and pushes each value back
 * into its widget before the base editor loads the rest. Awake builds the NPC paintables and Start
 * syncs the tab panels before the base class runs its own setup.
 */
using UnityEngine;
using UnityEngine.UI;
using QuameVio.BubbleShooter.LevelEditor;
using QuameVio.BubbleShooter;
using QuameVio.Lannodex.LevelEditor;

namespace QuameVio.Lannodex {

    /// <summary>
    /// LannodexLevelEditor is an implementation of LevelEditor that adds some additional
    /// features of the level editor specific to Lannodex levels.
    /// </summary>
    public class LannodexLevelEditor : QuameVio.BubbleShooter.LevelEditor.LevelEditor {

        [SerializeField]
        private Dropdown gameModeDropdown;

        [SerializeField]
        private SuperTurningLevelEditor m_superTuning;

        [SerializeField]
        private SuperColorPicker m_superColorPicker;

        [SerializeField]
        private Toggle m_npcBubblesTab;

        [SerializeField]
        private RectTransform m_npcBubblesPanel;

        [SerializeField]
        private NpcBubblePaintableGenerator m_npcPaintableGenerator;

        [SerializeField]
        private Toggle m_bossOptionsTab;

        [SerializeField]
        private RectTransform m_bossOptionsPanel;

        [SerializeField]
        private InputField m_bossFreezeBallsRequired;

        [SerializeField]
        private SegmentSeparator m_segmentSeparator;

        [SerializeField]
        private Toggle m_collectablesTab;

        [SerializeField]
        private RectTransform m_collectablesPanel;

        /// <summary>
        /// Typed shortcut to the level data being edited, so other components such as the location
        /// picker can write Lannodex fields without casting.
        /// </summary>
        public LannodexLevelData levelData {
            get { return GetLevelData<LannodexLevelData>(); }
        }

        /// <summary>
        /// Only the dropdown, super tuning and super color picker are null-checked with a warning;
        /// every other serialized reference below is used directly, so it must be assigned in the
        /// inspector or Bind throws.
        /// </summary>
        protected override void Bind() {
            if(gameModeDropdown == null) {
                Debug.LogWarning("LannodexLevelEditor should have gameModeDropdown assigned in the editor.");
            }
            else {
                gameModeDropdown.onValueChanged.AddListener(HandleNewGameMode);
            }

            if(m_superTuning == null) {
                Debug.LogWarning("LannodexLevelEditor should have m_superTuning assigned in the inspector.");
            }
            else {
                m_superTuning.QuantityRequiredChanged += HandleSuperQuantityChanged;
                m_superTuning.SuperTypeChanged += HandleSuperTypeChanged;
            }

            if(m_superColorPicker == null) {
                Debug.LogWarning("LannodexLevelEditor should have m_superColorPicker assigned in the inspector.");
            }
            else {
                m_superColorPicker.NewSuperColorPicked += HandleNewSuperColor;
            }

            m_npcBubblesTab.onValueChanged.AddListener(HandleNpcBubblesTabValueChanged);

            m_bossOptionsTab.onValueChanged.AddListener(HandleBossOptionsTabValueChanged);
            m_bossFreezeBallsRequired.onEndEdit.AddListener(HandleBossFreezeBallsRequiredEndEdit);

            m_collectablesTab.onValueChanged.AddListener(HandleCollectablesTabValueChanged);

            // The board has to be set before Init, because Init subscribes to the board's
            // size-changed event and starts the delayed first draw.
            m_segmentSeparator.board = board;
            m_segmentSeparator.Init();

            // Lannodex subscriptions are wired up first, and only then does the base editor bind.
            base.Bind();
        }



        /// <summary>
        /// Mirrors Bind listener for listener, with the same null checks, so rebinding never leaves
        /// a handler subscribed twice.
        /// </summary>
        protected override void Unbind() {
            if(gameModeDropdown != null) {
                gameModeDropdown.onValueChanged.RemoveListener(HandleNewGameMode);
            }

            if(m_superTuning != null) {
                m_superTuning.QuantityRequiredChanged -= HandleSuperQuantityChanged;
                m_superTuning.SuperTypeChanged -= HandleSuperTypeChanged;
            }

            if(m_superColorPicker != null) {
                m_superColorPicker.NewSuperColorPicked -= HandleNewSuperColor;
            }

            m_npcBubblesTab.onValueChanged.RemoveListener(HandleNpcBubblesTabValueChanged);

            m_bossOptionsTab.onValueChanged.RemoveListener(HandleBossOptionsTabValueChanged);
            m_bossFreezeBallsRequired.onEndEdit.RemoveListener(HandleBossFreezeBallsRequiredEndEdit);

            m_collectablesTab.onValueChanged.RemoveListener(HandleCollectablesTabValueChanged);

            base.Unbind();
        }

        /// <summary>
        /// Runs when editing ends, not on every keystroke. If the text is not an integer, such as
        /// "" or "abc", TryParse fails and the level data keeps its previous count while the field
        /// still shows the bad text.
        /// </summary>
        private void HandleBossFreezeBallsRequiredEndEdit(string inputFieldString) {
            int newFreezeBallsRequired = -1;
            if(int.TryParse(inputFieldString, out newFreezeBallsRequired)) {
                //Data Binding should do this for us eventually.
                LannodexLevelData levelData = GetLevelData<LannodexLevelData>();
                levelData.freezeBallsRequired = newFreezeBallsRequired;
            }
        }

        /// <summary>
        /// The NPC paintables are created before the base Awake so they already exist when it runs.
        /// </summary>
        public override void Awake() {
            m_npcPaintableGenerator.InstantiateNpcPaintables();

            base.Awake();
        }

        /// <summary>
        /// Toggle listeners fire only on changes, so each panel is shown or hidden here once to
        /// match its toggle's starting state.
        /// </summary>
        protected override void Start() {
            HandleNpcBubblesTabValueChanged(m_npcBubblesTab.isOn);
            HandleBossOptionsTabValueChanged(m_bossOptionsTab.isOn);
            HandleCollectablesTabValueChanged(m_collectablesTab.isOn);
            base.Start();
        }

        private void HandleNpcBubblesTabValueChanged(bool isOn) {
            m_npcBubblesPanel.gameObject.SetActive(isOn);
        }

        private void HandleBossOptionsTabValueChanged(bool isOn) {
            m_bossOptionsPanel.gameObject.SetActive(isOn);
        }

        private void HandleCollectablesTabValueChanged(bool isOn) {
            m_collectablesPanel.gameObject.SetActive(isOn);
        }

        private void HandleSuperTypeChanged(string newSuperType) {
            var levelData = GetLevelData<LannodexLevelData>();
            levelData.superType = newSuperType;

            Debug.Log("Set superType to " + newSuperType);
        }

        /// <summary>
        /// The color is stored by enum name, for example "teal", which is the form Load later
        /// checks with Enum.IsDefined.
        /// </summary>
        private void HandleNewSuperColor(BubbleColorMask newSuperColor) {
            var levelData = GetLevelData<LannodexLevelData>();
            //New save system for level data will make this work better with multiple snapshots of 
            //level data.
            levelData.superColor = newSuperColor.ToString();


            Debug.Log("Set superColor to " + newSuperColor);
        }

        private void HandleSuperQuantityChanged(int bubblesRequiredForSuper) {
            var levelData = GetLevelData<LannodexLevelData>();
            //New save system for level data will make this work better with multiple snapshots of 
            //level data.
            levelData.superBubblesRequired = bubblesRequiredForSuper;

            Debug.Log("Set superBubblesRequired to " + bubblesRequiredForSuper);
        }

        /// <summary>
        /// The option index is ignored; the mode is read from the caption text instead. Enum.Parse
        /// throws if the caption is not a GameMode name.
        /// </summary>
        private void HandleNewGameMode(int ignored) {
            if(gameModeDropdown == null) {
                Debug.LogWarning("How did HandleNewGameMode even get called?");
                return;
            }
            // Parsing ignores case, so a caption of "bossonly" becomes BossOnly and is stored in
            // the level data as "BossOnly".
            var newGameMode = (GameMode)System.Enum.Parse(typeof(GameMode), gameModeDropdown.captionText.text, true);
            var data = GetLevelData<LannodexLevelData>();
            data.gameMode = newGameMode.ToString();


            // Separator lines are shown only for the two boss modes and hidden for the other two;
            // any other mode is logged as an error and leaves the separator as it was.
            switch(newGameMode) {
                case GameMode.BossOnly:
                case GameMode.BossWithNpc:
                    m_segmentSeparator.isVisible = true;
                    break;
                case GameMode.PopBubbles:
                case GameMode.RescueMivilin:
                    m_segmentSeparator.isVisible = false;
                    break;
                default:
                    Debug.LogError("GameMode " + newGameMode + " is not supported.");
                    break;
            }
            Debug.Log("Changed game mode to " + data.gameMode);
        }

        /// <summary>
        /// Folder under Resources that LoadLevelDataFromFile reads from.
        /// </summary>
        protected override string resourcesLoadPath {
            get { return "LevelData/"; }
        }

        protected override void SaveLevelDataToFile(string fileName) {
            LannodexLevelData levelData = GetLevelData<LannodexLevelData>();
            LocalLevelLoader.Save(fileName, levelData, levelDataDirectoryPath, true);
        }

        protected override ILevelData LoadLevelDataFromFile(string fileNameWithoutExt, string resourcesLoadPath) {
            return LocalLevelLoader.LoadFromResources<LannodexLevelData>(fileNameWithoutExt, resourcesLoadPath);
        }

        /// <summary>
        /// Copies the loaded data into the editor's own LannodexLevelData instance rather than
        /// replacing it, so handlers and the levelData property keep pointing at the same object.
        /// Returns false without touching anything if the input is not a LannodexLevelData.
        /// </summary>
        public override bool Load(ILevelData iLevelData) {
            LannodexLevelData modifyLevelData = GetLevelData<LannodexLevelData>();
            var loadedLevelData = iLevelData as LannodexLevelData;

            if(loadedLevelData == null) {
                Debug.LogError("Error converting levelData to type LannodexLevelData. levelData type is " + iLevelData.GetType());
                return false;
            }

            // Convert gameMode to gameModeEnum
            if(string.IsNullOrEmpty(loadedLevelData.gameMode)) {
                Debug.LogWarning("LevelData was missing a game mode! Setting to \"" + GameMode.PopBubbles + "\" as default.");
                loadedLevelData.gameMode = GameMode.PopBubbles.ToString();
            }

            // A missing mode has already been replaced with PopBubbles on the loaded object
            // itself, so base.Load later sees the patched value too. Any other unknown name makes
            // Enum.Parse throw.
            var _gameMode = (GameMode)System.Enum.Parse(typeof(GameMode), loadedLevelData.gameMode, true);

            // Selects the dropdown entry whose text equals the enum name; if none matches, the
            // dropdown keeps its current selection.
            for(int i = 0; i < gameModeDropdown.options.Count; i++) {
                if(gameModeDropdown.options[i].text == _gameMode.ToString()) {
                    gameModeDropdown.value = i;
                    break;
                }
            }

            modifyLevelData.gameMode = _gameMode.ToString();

            // Each chained assignment returns the loaded value, so the widget and the edited data
            // both receive exactly what was loaded.
            m_superTuning.superType = modifyLevelData.superType = loadedLevelData.superType;
            m_superTuning.bubblesRequired = modifyLevelData.superBubblesRequired = loadedLevelData.superBubblesRequired;

            modifyLevelData.superColor = loadedLevelData.superColor;
            // IsDefined matches the exact, case-sensitive name; an empty or unknown color is still
            // copied into the data, but the picker keeps showing its previous color.
            if(!string.IsNullOrEmpty(loadedLevelData.superColor) && System.Enum.IsDefined(typeof(BubbleColorMask), loadedLevelData.superColor)) {
                m_superColorPicker.color = (BubbleColorMask)System.Enum.Parse(typeof(BubbleColorMask), loadedLevelData.superColor);
            }

            modifyLevelData.freezeBallsRequired = loadedLevelData.freezeBallsRequired;
            m_bossFreezeBallsRequired.text = modifyLevelData.freezeBallsRequired.ToString();

            // The six-slot array is created once and then cleared on every load, so settings from
            // an earlier level never leak into this one. CopyTo needs the loaded array to have no
            // more than six entries.
            if(modifyLevelData.bossCounterAttacks == null) {
                modifyLevelData.bossCounterAttacks = new CounterAttackSetting[6];
            }
            System.Array.Clear(modifyLevelData.bossCounterAttacks, 0, modifyLevelData.bossCounterAttacks.Length);
            if(loadedLevelData.bossCounterAttacks != null) {
                loadedLevelData.bossCounterAttacks.CopyTo(modifyLevelData.bossCounterAttacks, 0);
            }

            // The base loader receives the original loaded object, not the edited copy.
            bool result = base.Load(iLevelData);

            return result;
        }

        /// <summary>
        /// Defaults match the fallback Load uses when a level has no game mode: PopBubbles, with
        /// red as the super color.
        /// </summary>
        protected override ILevelData InitializeLevelData() {
            return new LannodexLevelData {
                gameMode = GameMode.PopBubbles.ToString(),
                superColor = BubbleColorMask.red.ToString()
            };
        }

    }

}
