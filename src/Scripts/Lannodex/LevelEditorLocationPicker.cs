/*
 * Lets the level editor choose a level's location from a dropdown filled in Awake with every
 * location id known to LocationDatabase. While enabled, picking an entry writes its id into the
 * editor's level data. When the editor loads a level, the saved location, or the database default
 * if none is saved, is written into the level data and the matching dropdown entry is selected.
 */
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex {
    public class LevelEditorLocationPicker : MonoBehaviour {

        [SerializeField]
        private Dropdown m_locationDropdown;

        [SerializeField]
        private LannodexLevelEditor m_levelEditor;

        private void Awake() {
            m_locationDropdown.ClearOptions();
            var options = LocationDatabase.instance.GetLocationIdList();
            m_locationDropdown.AddOptions(options);
        }

        private void OnEnable() {
            m_levelEditor.LoadEvent += HandleLevelEditorLoad;
            m_locationDropdown.onValueChanged.AddListener(HandleLocationDropdownValueChanged);
        }

        private void OnDisable() {
            m_levelEditor.LoadEvent -= HandleLevelEditorLoad;
            m_locationDropdown.onValueChanged.RemoveListener(HandleLocationDropdownValueChanged);
        }

        /// <summary>
        /// An unknown id is logged as an error but is still stored.
        /// </summary>
        private void HandleLocationDropdownValueChanged(int optionIndex) {
            var newLocationId = m_locationDropdown.options[optionIndex].text;
            if(!LocationDatabase.instance.IsValidLocationId(newLocationId)) {
                Debug.LogError("We should find newLocationId " + newLocationId + " in m_locationDatabase.");
            }

            m_levelEditor.levelData.location = newLocationId;
        }

        private void HandleLevelEditorLoad(ILevelData loading) {
            string locationId = GetLoadingLocationId(loading);
            m_levelEditor.levelData.location = locationId;
            // In Unity, changing the dropdown value raises onValueChanged, so the handler above
            // writes the same id again. If no option matches, the dropdown keeps its selection
            // while the data still holds the loaded id.
            SetDropdownTo(locationId);
        }

        private void SetDropdownTo(string locationId) {

            for(int index = 0; index < m_locationDropdown.options.Count; index++) {
                if(m_locationDropdown.options[index].text == locationId) {
                    this.m_locationDropdown.value = index;
                    break;
                }
            }
        }

        /// <summary>
        /// The loaded data must be a LannodexLevelData: the "as" cast yields null for any other
        /// type, and reading its location then throws.
        /// </summary>
        private string GetLoadingLocationId(ILevelData loading) {
            var loadingLannodexData = loading as LannodexLevelData;

            //If it's not valid, you should choose some default instead of  just one available one.
            //Choosing the first available is not the best option since default locations are totally different
            //to different games and there are some that never should be used as default.
            if(!string.IsNullOrEmpty(loadingLannodexData.location)) {
                return loadingLannodexData.location;
            }
            else {
                return LocationDatabase.instance.defaultLocationId;
            }
        }
    }
}
