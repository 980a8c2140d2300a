using QuameVio.BubbleShooter.LevelEditor;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex.LevelEditor {
    public class NpcBubblePaintableGenerator : MonoBehaviour {

        [SerializeField]
        private GridLayoutGroup m_paintableGrid;

        [SerializeField]
        private NpcBubblePaintable m_npcPaintablePrefab;

        [SerializeField]
        private MivilinDatabase m_mivilinDatabase;

        /// <summary>
        /// Only this object and its direct parent are activated. An inactive grandparent still
        /// leaves it inactive in the hierarchy, and the warning is logged whenever it started out
        /// inactive.
        /// </summary>
        public void InstantiateNpcPaintables() {

            //Lets make it a priority to know if we attached this to an object that is active or not
            //We do this because MivilinLevelEditor can no longer find these objects in Start() if there
            //is no enabled object in the heirarchy below the component holding MivilinLevelEditor
            if(!gameObject.activeInHierarchy) {
                if(!gameObject.activeSelf) {
                    gameObject.SetActive(true);
                }

                if(!this.transform.parent.gameObject.activeSelf) {
                    this.transform.parent.gameObject.SetActive(true);
                }
                Debug.LogWarning("NpcBubblePaintables were inactive. It is possible LannodexLevelEditor will not find them!");
            }

            // One paintable per NPC, tagged with its mivilinId. Each call adds another full set to
            // the grid.
            foreach(var mivilin in m_mivilinDatabase.GetAllNpcs()) {
                var npcPaintable = Instantiate(m_npcPaintablePrefab, m_paintableGrid.transform);
                npcPaintable.transform.localScale = Vector3.one;
                npcPaintable.transform.localPosition = Vector3.zero;
                npcPaintable.SetNpcId(mivilin.mivilinId);
            }
        }
    }
}
