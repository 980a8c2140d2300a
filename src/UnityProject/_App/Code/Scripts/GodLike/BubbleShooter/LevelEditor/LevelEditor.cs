/*
 * Keeps one level data object for its whole life, created by the subclass in Awake. Loading other
 * data copies its settings into that object and draws its bubbles onto the board. Each frame,
 * Update finds the grid cell under the mouse, lets the left-button paint hover there, and applies
 * both paints on a click or a drag to a new cell. Saving first writes the board's bubbles back
 * into the level data, then the subclass writes the file. Test saves, stores a testing flag and
 * the file name in BaseGameInitializer's level configuration, and plays the gameplay scene; Start
 * reads that flag on return to reopen the tested file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace QuameVio.BubbleShooter.LevelEditor
{
    /// <summary>
    /// The level editor: a board under the mouse, a palette of paintables (a left click on one makes it the
    /// left-button paint, a right click the right-button paint), the level data being edited, and loading,
    /// saving and testing that data. Subclasses say which level data type they edit and where it is stored.
    /// </summary>
    public abstract class LevelEditor : MonoBehaviour
    {
        /// <summary>
        /// Added only when saving; loading passes the name without an extension.
        /// </summary>
        public const string levelFileExtension = ".json";
        /// <summary>
        /// Test uses this name when the file name field is empty, so the test never needs a typed
        /// name.
        /// </summary>
        public const string testLevelFileName = "LevelEditorTest";

        public event Action<ILevelData> LoadEvent;

        #region Serialized

        [SerializeField]
        private Board m_board;

        [SerializeField]
        private BubbleDatabase m_bubbleDatabase;

        [SerializeField]
        private BoardGridDrawer m_boardGridDrawer;

        [SerializeField]
        private Camera m_backgroundCamera;

        [SerializeField]
        private string m_gameplaySceneName = "LannodexGameplay";

        [SerializeField]
        private InputField m_fileNameInputField;

        [SerializeField]
        private InputField m_bubbleCountInputField;

        [SerializeField]
        private StartingBubbleButton[] m_startingBubbleButtons;

        [SerializeField]
        private Text m_activePaintText;

        [SerializeField]
        private Button m_saveButton;

        [SerializeField]
        private Button m_loadButton;

        [SerializeField]
        private Button m_testButton;

        #endregion

        /// <summary>
        /// The single data object being edited: Load copies into it rather than replacing it, so
        /// other panels holding it through GetLevelData see every load.
        /// </summary>
        private ILevelData m_levelData;
        private IPaintable m_activePaint1;
        private IPaintable m_activePaint2;
        /// <summary>
        /// Filled once in Awake from the active BasePaintable objects then in the scene; paintables
        /// created later are neither bound nor usable from the palette.
        /// </summary>
        private readonly List<BasePaintable> m_palette = new List<BasePaintable>();
        /// <summary>
        /// Each lambda is a new delegate, so the exact instances are kept for Unbind to remove;
        /// removing a freshly built lambda would remove nothing.
        /// </summary>
        private readonly List<Action<BubbleColorMask>> m_startingBubbleHandlers = new List<Action<BubbleColorMask>>();

        private IPaintable m_hoveringPaint;
        /// <summary>
        /// The cell painted last during the current press. It is null while no button is held or
        /// the mouse is off the board, so the next paint must start with a click.
        /// </summary>
        private GridPosition m_lastPaintedPosition;
        /// <summary>
        /// Used only when no file name input field is assigned.
        /// </summary>
        private string m_fileName;

        #region Properties

        public Board board
        {
            get { return m_board; }
        }

        public BubbleDatabase bubbleDatabase
        {
            get { return m_bubbleDatabase; }
        }

        public BoardGridDrawer boardGridDrawer
        {
            get { return m_boardGridDrawer; }
        }

        public Camera backgroundCamera
        {
            get { return m_backgroundCamera; }
        }

        public string gameplaySceneName
        {
            get { return m_gameplaySceneName; }
            set { m_gameplaySceneName = value; }
        }

        /// <summary>The paint of the left mouse button.</summary>
        public IPaintable activePaint1
        {
            get { return m_activePaint1; }
            set
            {
                m_activePaint1 = value;
                ShowActivePaints();
            }
        }

        /// <summary>The paint of the right mouse button.</summary>
        public IPaintable activePaint2
        {
            get { return m_activePaint2; }
            set
            {
                m_activePaint2 = value;
                ShowActivePaints();
            }
        }

        /// <summary>The level file being edited, without its extension.</summary>
        public string fileName
        {
            // When the field exists, its text is the file name and m_fileName is ignored.
            get { return m_fileNameInputField != null ? m_fileNameInputField.text : m_fileName; }
            set
            {
                m_fileName = value;
                if (m_fileNameInputField != null)
                {
                    m_fileNameInputField.text = value;
                }
            }
        }

        /// <summary>The folder of Resources the level files are loaded from.</summary>
        protected virtual string resourcesLoadPath
        {
            get { return PlaceholderLevelData.resourcesLoadPath; }
        }

        /// <summary>The folder level files are saved to: the same folder of Resources that they are loaded from.</summary>
        protected virtual string levelDataDirectoryPath
        {
            // Application.dataPath is the Assets folder in the editor, so files land under
            // Assets/Lannodex/Resources plus the load path and can be loaded back by that path.
            get { return Path.Combine(Path.Combine(Application.dataPath, "Lannodex/Resources"), resourcesLoadPath); }
        }

        #endregion

        #region Level data

        public T GetLevelData<T>() where T : class, ILevelData
        {
            return m_levelData as T;
        }

        protected abstract ILevelData InitializeLevelData();

        protected abstract void SaveLevelDataToFile(string fileName);

        protected abstract ILevelData LoadLevelDataFromFile(string fileNameWithoutExt, string resourcesLoadPath);

        #endregion

        #region Unity messages

        public virtual void Awake()
        {
            // Awake runs before OnEnable, so the palette must be filled here for Bind to find it.
            m_levelData = InitializeLevelData();

            m_palette.Clear();
            m_palette.AddRange(FindObjectsOfType<BasePaintable>());
        }

        protected virtual void OnEnable()
        {
            Bind();
        }

        protected virtual void OnDisable()
        {
            Unbind();
        }

        protected virtual void Start()
        {
            // The board is initialized before the grid drawer gets it, because assigning the board
            // rebuilds the markers from the board's size.
            board.Init();
            if (boardGridDrawer != null)
            {
                boardGridDrawer.board = board;
            }

            // Back from testing a level: edit that level again.
            string testedFileName = null;
            if (BaseGameInitializer.GetLevelConfiguration<bool>(BaseGameInitializer.isTestingKey))
            {
                testedFileName = BaseGameInitializer.GetLevelConfiguration<string>(BaseGameInitializer.levelFileNameKey);
                // The flag is cleared so a later, ordinary opening of the editor does not reload
                // the tested file.
                BaseGameInitializer.SetLevelConfiguration(BaseGameInitializer.isTestingKey, false);
            }

            if (string.IsNullOrEmpty(testedFileName) || !LoadFile(testedFileName))
            {
                // When no test is pending, or the tested file fails to load, the data made in
                // Awake is drawn; Load skips copying because it is the same object.
                Load(m_levelData);
            }
            ShowActivePaints();
        }

        protected virtual void Update()
        {
            GridPosition gridPosition;
            if (!TryGetGridPositionUnderMouse(out gridPosition))
            {
                // Off the board or over UI, the hover preview ends and the drag is reset.
                EndHover();
                m_lastPaintedPosition = null;
                return;
            }

            Hover(gridPosition);

            if (!Input.GetMouseButton(0) && !Input.GetMouseButton(1))
            {
                // With no button held, the drag is reset so the next press counts as a click.
                m_lastPaintedPosition = null;
                return;
            }

            // Both paints can act in the same frame when both buttons are held.
            Paint(0, activePaint1, gridPosition);
            Paint(1, activePaint2, gridPosition);
        }

        #endregion

        #region Binding

        protected virtual void Bind()
        {
            foreach (BasePaintable paintable in m_palette)
            {
                if (paintable != null)
                {
                    paintable.LeftClickEvent += HandlePaintableLeftClick;
                    paintable.RightClickEvent += HandlePaintableRightClick;
                }
            }

            if (m_bubbleCountInputField != null)
            {
                m_bubbleCountInputField.onEndEdit.AddListener(HandleBubbleCountEndEdit);
            }

            if (m_saveButton != null)
            {
                m_saveButton.onClick.AddListener(Save);
            }

            if (m_loadButton != null)
            {
                m_loadButton.onClick.AddListener(Load);
            }

            if (m_testButton != null)
            {
                m_testButton.onClick.AddListener(Test);
            }

            // Cleared first because Bind runs on every OnEnable, and old handlers must not pile
            // up.
            m_startingBubbleHandlers.Clear();
            if (m_startingBubbleButtons != null)
            {
                for (int i = 0; i < m_startingBubbleButtons.Length; i++)
                {
                    // A copy of the loop variable is captured, so each handler gets its own button
                    // index.
                    int index = i;
                    Action<BubbleColorMask> handler = color => HandleStartingBubbleChanged(index, color);
                    m_startingBubbleHandlers.Add(handler);
                    if (m_startingBubbleButtons[i] != null)
                    {
                        m_startingBubbleButtons[i].ColorChangedEvent += handler;
                    }
                }
            }
        }

        protected virtual void Unbind()
        {
            foreach (BasePaintable paintable in m_palette)
            {
                if (paintable != null)
                {
                    paintable.LeftClickEvent -= HandlePaintableLeftClick;
                    paintable.RightClickEvent -= HandlePaintableRightClick;
                }
            }

            if (m_bubbleCountInputField != null)
            {
                m_bubbleCountInputField.onEndEdit.RemoveListener(HandleBubbleCountEndEdit);
            }

            if (m_saveButton != null)
            {
                m_saveButton.onClick.RemoveListener(Save);
            }

            if (m_loadButton != null)
            {
                m_loadButton.onClick.RemoveListener(Load);
            }

            if (m_testButton != null)
            {
                m_testButton.onClick.RemoveListener(Test);
            }

            if (m_startingBubbleButtons != null)
            {
                // Bounded by both lengths, so a button array changed since Bind cannot index past
                // the stored handlers.
                for (int i = 0; i < m_startingBubbleButtons.Length && i < m_startingBubbleHandlers.Count; i++)
                {
                    if (m_startingBubbleButtons[i] != null)
                    {
                        m_startingBubbleButtons[i].ColorChangedEvent -= m_startingBubbleHandlers[i];
                    }
                }
            }
            m_startingBubbleHandlers.Clear();
        }

        private void HandlePaintableLeftClick(BasePaintable paintable)
        {
            activePaint1 = paintable;
        }

        private void HandlePaintableRightClick(BasePaintable paintable)
        {
            activePaint2 = paintable;
        }

        private void HandleBubbleCountEndEdit(string inputFieldString)
        {
            int newBubbleCount;
            // Zero is accepted. A negative number or non-numeric text leaves the data unchanged
            // and puts the current count back into the field.
            if (int.TryParse(inputFieldString, out newBubbleCount) && newBubbleCount >= 0)
            {
                m_levelData.bubbleCount = newBubbleCount;
                Debug.Log("Set bubbleCount to " + newBubbleCount);
            }
            else
            {
                m_bubbleCountInputField.text = m_levelData.bubbleCount.ToString();
            }
        }

        private void HandleStartingBubbleChanged(int index, BubbleColorMask color)
        {
            var startingBubbles = m_levelData.startingBubbles;
            if (startingBubbles == null)
            {
                // Without a list the change is not recorded.
                return;
            }

            // Pads with none up to the index: for example, a list of 1 with index 2 gets entries 1
            // and 2 added before entry 2 is set.
            while (startingBubbles.Count <= index)
            {
                startingBubbles.Add(BubbleColorMask.none);
            }
            startingBubbles[index] = color;
        }

        #endregion

        #region Painting

        private bool TryGetGridPositionUnderMouse(out GridPosition gridPosition)
        {
            gridPosition = null;
            // The main camera maps the mouse, not backgroundCamera.
            Camera camera = Camera.main;
            if (board == null || board.bubbleContainer == null || camera == null)
            {
                return false;
            }

            // A pointer over UI blocks painting, so clicks on the palette or buttons do not also
            // paint the board.
            if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject())
            {
                return false;
            }

            Vector2 worldPoint = camera.ScreenToWorldPoint(Input.mousePosition);
            Vector2 localPoint = worldPoint - (Vector2)board.bubbleContainer.position;
            // Only points at or right of, and at or below, the container's position are considered
            // part of the grid.
            if (localPoint.x < 0f || localPoint.y > 0f)
            {
                return false;
            }

            gridPosition = board.GetIndexFromLocalPoint(localPoint);
            return board.IsValidGridPosition(gridPosition);
        }

        private void Hover(GridPosition gridPosition)
        {
            // If the left paint changed since hovering began, the old paint gets its exit before
            // the new one enters.
            if (m_hoveringPaint != activePaint1)
            {
                EndHover();
            }

            if (activePaint1 == null || IsDestroyed(activePaint1))
            {
                return;
            }

            // OnHoverEnter is called once per hover and OnHoverStay every frame, the first frame
            // included.
            if (m_hoveringPaint == null)
            {
                m_hoveringPaint = activePaint1;
                m_hoveringPaint.OnHoverEnter(this, gridPosition);
            }
            m_hoveringPaint.OnHoverStay(this, gridPosition);
        }

        private void EndHover()
        {
            if (m_hoveringPaint != null)
            {
                // A destroyed paintable gets no exit call, but its reference is still cleared.
                if (!IsDestroyed(m_hoveringPaint))
                {
                    m_hoveringPaint.OnHoverExit(this);
                }
                m_hoveringPaint = null;
            }
        }

        /// <summary>
        /// Paints the cell when the button goes down, and each new cell the mouse drags over while it is held
        /// (unless the paint only works on a click).
        /// </summary>
        private void Paint(int mouseButton, IPaintable paint, GridPosition gridPosition)
        {
            if (paint == null || IsDestroyed(paint) || !Input.GetMouseButton(mouseButton))
            {
                return;
            }

            bool isClick = Input.GetMouseButtonDown(mouseButton);
            // Worked example: pressing at (2,3) is a click and paints. Holding still at (2,3)
            // paints nothing. Moving to (3,3) is a drag to a new cell and paints again. A
            // clickOnly paint acts only on the press frame.
            bool isDragToNewCell = !paint.clickOnly && m_lastPaintedPosition != null && !m_lastPaintedPosition.Equals(gridPosition);
            if (!isClick && !isDragToNewCell)
            {
                return;
            }

            m_lastPaintedPosition = new GridPosition(gridPosition);
            paint.OnClick(this, gridPosition);
        }

        private static bool IsDestroyed(IPaintable paint)
        {
            // A destroyed paintable is not a null reference but compares equal to null.
            var component = paint as Component;
            // The reference check keeps a truly null or non-Component paint from counting as
            // destroyed.
            return !ReferenceEquals(component, null) && component == null;
        }

        private void ShowActivePaints()
        {
            if (m_activePaintText != null)
            {
                m_activePaintText.text = GetPaintName(activePaint1) + " | " + GetPaintName(activePaint2);
            }
        }

        private static string GetPaintName(IPaintable paint)
        {
            var component = paint as Component;
            if (component != null)
            {
                return component.gameObject.name;
            }
            // A paint that is not a Component is named by its type.
            return paint == null ? "none" : paint.GetType().Name;
        }

        #endregion

        #region Board

        /// <summary>Gives the randomizable bubbles their colours drawn from the level's colour randomizers.</summary>
        public void Randomize()
        {
            var colorRandomizers = GetColorRandomizers();
            foreach (ColorRandomizer colorRandomizer in colorRandomizers.Values)
            {
                // Each randomizer is reset before any bubble draws from it.
                colorRandomizer.ResetActiveRandomBubble();
            }

            foreach (IBubble bubble in board.cells)
            {
                var coloredBubble = bubble as ColoredBubbleBase;
                ColorRandomizer colorRandomizer;
                // Bubbles that are not randomizable, or whose random type has no randomizer in the
                // level, keep their colour.
                if (coloredBubble != null && coloredBubble.isRandomizable && colorRandomizers.TryGetValue(coloredBubble.randomType, out colorRandomizer))
                {
                    coloredBubble.colorRandomizer = colorRandomizer;
                    coloredBubble.Randomize();
                }
            }
        }

        /// <summary>Puts every bubble back in its cell and shows the randomizable ones as their random type again.</summary>
        public void Redraw()
        {
            // Unlike Randomize, this shows the randomizable bubbles as their random type again.
            board.RepositionBubbles();

            var colorRandomizers = GetColorRandomizers();
            foreach (IBubble bubble in board.cells)
            {
                Normalize(bubble, colorRandomizers);
            }

            if (boardGridDrawer != null)
            {
                boardGridDrawer.Redraw();
            }
        }

        private Dictionary<RandomType, ColorRandomizer> GetColorRandomizers()
        {
            var colorRandomizers = new Dictionary<RandomType, ColorRandomizer>();
            if (m_levelData.colorRandomizers != null)
            {
                foreach (ColorRandomizer colorRandomizer in m_levelData.colorRandomizers)
                {
                    if (colorRandomizer != null)
                    {
                        // If two randomizers share a random type, the later one replaces the
                        // earlier.
                        colorRandomizers[colorRandomizer.randomType] = colorRandomizer;
                    }
                }
            }
            return colorRandomizers;
        }

        private static void Normalize(IBubble bubble, Dictionary<RandomType, ColorRandomizer> colorRandomizers)
        {
            var coloredBubble = bubble as ColoredBubbleBase;
            ColorRandomizer colorRandomizer;
            if (coloredBubble != null && coloredBubble.isRandomizable && colorRandomizers.TryGetValue(coloredBubble.randomType, out colorRandomizer))
            {
                coloredBubble.colorRandomizer = colorRandomizer;
                coloredBubble.Normalize();
            }
        }

        private void ClearBoard()
        {
            // The hover ends before the board is emptied, so OnHoverExit still runs while the
            // board holds its bubbles.
            EndHover();
            // The cells are taken before Clear, so their objects can still be destroyed after the
            // board forgets them.
            IBubble[] bubbles = board.cells;
            board.Clear();
            foreach (IBubble bubble in bubbles)
            {
                Destroy(bubble.gameObject);
            }
        }

        private void DrawBubbles(ILevelData levelData)
        {
            ClearBoard();
            // The column count is kept, and rows are at least a screenful: for example, a 5-row
            // level with maxRowsOnScreen 10 gets 10 rows.
            board.Resize(board.colCount, Mathf.Max(levelData.rowCount, board.maxRowsOnScreen));

            // Randomizers come from the editor's data, which Load has already copied from
            // levelData.
            var colorRandomizers = GetColorRandomizers();
            if (levelData.bubbles != null)
            {
                foreach (BubbleTypeBubbleDataPair pair in levelData.bubbles)
                {
                    GameObject prefab = bubbleDatabase.GetBubblePrefab(pair.bubbleType);
                    if (prefab == null)
                    {
                        // A bubble type with no prefab in the database is skipped without a
                        // message.
                        continue;
                    }

                    IBubble bubble = Instantiate(prefab).GetComponent<IBubble>();
                    bubble.board = board;
                    bubble.bubbleType = pair.bubbleType;
                    bubble.Load(pair.bubbleData);
                    Normalize(bubble, colorRandomizers);
                    // Each bubble's cell and layer come from its loaded data.
                    board.SetCell(bubble.col, bubble.row, bubble, bubble.layer);
                }
            }

            ScrollToTop();
        }

        private void ScrollToTop()
        {
            if (Camera.main == null)
            {
                return;
            }

            Vector3 position = board.bubbleContainer.position;
            // Moves the container so the top of the board shows; the camera itself is not moved.
            board.bubbleContainer.position = new Vector3(position.x, board.maxY, position.z);
        }

        /// <summary>Writes the board into the level data: each bubble's type and save data, and the rows used.</summary>
        private void WriteBoardToLevelData()
        {
            var bubbles = new List<BubbleTypeBubbleDataPair>();
            foreach (IBubble bubble in board.cells)
            {
                bubbles.Add(new BubbleTypeBubbleDataPair {
                    bubbleType = bubble.bubbleType,
                    bubbleData = bubble.GetSaveData()
                });
            }

            m_levelData.bubbles = bubbles;
            // For example, a last occupied row of 7 gives 8 rows, and an empty board gives 0.
            m_levelData.rowCount = board.GetSize() > 0 ? board.lastOccupiedRow + 1 : 0;
        }

        #endregion

        #region Load, save and test

        /// <summary>
        /// Makes the level data being edited that of <paramref name="levelData"/>: its settings are copied into
        /// the editor's data, its bubbles drawn on the board; LoadEvent tells the other editor panels.
        /// </summary>
        public virtual bool Load(ILevelData levelData)
        {
            if (levelData == null)
            {
                Debug.LogError("LevelEditor cannot load null level data.");
                return false;
            }

            // Start passes the editor's own data, so the copy is skipped for the same object.
            if (levelData != m_levelData)
            {
                CopyLevelSettings(levelData, m_levelData);
            }

            // Bubbles are drawn from the argument, while the settings shown come from the editor's
            // data.
            DrawBubbles(levelData);
            ShowLevelSettings();

            if (LoadEvent != null)
            {
                // Listeners receive the argument, not the editor's copy.
                LoadEvent(levelData);
            }
            return true;
        }

        /// <summary>Loads the level file named in the file name field.</summary>
        public void Load()
        {
            LoadFile(fileName);
        }

        private bool LoadFile(string fileNameWithoutExt)
        {
            if (string.IsNullOrEmpty(fileNameWithoutExt))
            {
                Debug.LogError("LevelEditor needs a file name to load.");
                return false;
            }

            ILevelData loaded = LoadLevelDataFromFile(fileNameWithoutExt, resourcesLoadPath);
            if (loaded == null)
            {
                Debug.LogError("LevelEditor could not load " + resourcesLoadPath + fileNameWithoutExt);
                return false;
            }

            // The name is stored only after a successful read, so a failed load leaves the field
            // as typed.
            fileName = fileNameWithoutExt;
            return Load(loaded);
        }

        /// <summary>Saves the level to the file named in the file name field.</summary>
        public void Save()
        {
            SaveFile(fileName);
        }

        private bool SaveFile(string fileNameWithoutExt)
        {
            if (string.IsNullOrEmpty(fileNameWithoutExt))
            {
                Debug.LogError("LevelEditor needs a file name to save.");
                return false;
            }

            WriteBoardToLevelData();
            // The subclass receives the name with the ".json" extension already added.
            SaveLevelDataToFile(fileNameWithoutExt + levelFileExtension);
            return true;
        }

        /// <summary>Saves the level and plays it in the gameplay scene as a test game.</summary>
        public void Test()
        {
            // A named level is tested under its own name, so testing overwrites that level's file.
            string testFileName = string.IsNullOrEmpty(fileName) ? testLevelFileName : fileName;
            if (!SaveFile(testFileName))
            {
                return;
            }

            // Start reads these keys on return to reopen this file.
            BaseGameInitializer.SetLevelConfiguration(BaseGameInitializer.isTestingKey, true);
            BaseGameInitializer.SetLevelConfiguration(BaseGameInitializer.levelFileNameKey, testFileName);
            BaseGameInitializer.PlayLevel(gameplaySceneName);
        }

        private static void CopyLevelSettings(ILevelData from, ILevelData to)
        {
            to.rowCount = from.rowCount;
            // The bubbles list is a new list, so later changes to one data's list do not alter the
            // other's.
            to.bubbles = from.bubbles != null ? new List<BubbleTypeBubbleDataPair>(from.bubbles) : new List<BubbleTypeBubbleDataPair>();
            to.bubbleCount = from.bubbleCount;
            to.starScore1 = from.starScore1;
            to.starScore2 = from.starScore2;
            to.starScore3 = from.starScore3;

            if (from.colorRandomizers != null)
            {
                // Colour randomizers are shared by reference, and a null source keeps the
                // target's.
                to.colorRandomizers = from.colorRandomizers;
            }

            // Starting bubbles are copied into the target's existing list only when both lists
            // exist.
            if (from.startingBubbles != null && to.startingBubbles != null)
            {
                to.startingBubbles.Clear();
                to.startingBubbles.AddRange(from.startingBubbles);
            }

            if (from.colorWeights != null && to.colorWeights != null)
            {
                // Only colours already in the target get a weight, from the first matching source
                // entry; colours found only in the source are ignored.
                foreach (ColorWeightPair toPair in to.colorWeights)
                {
                    foreach (ColorWeightPair fromPair in from.colorWeights)
                    {
                        if (fromPair != null && fromPair.color == toPair.color)
                        {
                            toPair.weight = fromPair.weight;
                            break;
                        }
                    }
                }
            }
        }

        private void ShowLevelSettings()
        {
            if (m_bubbleCountInputField != null)
            {
                m_bubbleCountInputField.text = m_levelData.bubbleCount.ToString();
            }

            var startingBubbles = m_levelData.startingBubbles;
            if (m_startingBubbleButtons != null && startingBubbles != null)
            {
                // Bounded by the shorter of the button array and the list, so extra buttons keep
                // their current colour.
                for (int i = 0; i < m_startingBubbleButtons.Length && i < startingBubbles.Count; i++)
                {
                    if (m_startingBubbleButtons[i] != null)
                    {
                        m_startingBubbleButtons[i].activeColorMask = startingBubbles[i];
                    }
                }
            }
        }

        #endregion
    }
}
