using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using QuameVio.Frameworks.Localization;
using QuameVio.BubbleShooter;

namespace QuameVio.Lannodex {
    public class MissionProgressPopup : MissionPopup {
        [SerializeField]
        protected Text m_missionBlurbText;

        [SerializeField]
        private GameObject m_firstItemParent;

        [SerializeField]
        private UIImagerFillMeter m_firstItemMeter;

        [SerializeField]
        private Image m_firstItemImage;

        [SerializeField]
        private Text m_firstItemNameText;

        [SerializeField]
        private Text m_firstItemProgressText;

        [SerializeField]
        private GameObject m_secondItemParent;

        [SerializeField]
        private UIImagerFillMeter m_secondItemMeter;

        [SerializeField]
        private Image m_secondItemImage;

        [SerializeField]
        private Text m_secondItemNameText;

        [SerializeField]
        private Text m_secondItemProgressText;

        [SerializeField]
        protected MissionDatabase m_missionDatabase;

        [SerializeField]
        private IconDatabase m_iconDatabase;

        [SerializeField]
        protected MivilinDatabase m_mivilinDatabase;

        public Ease m_easeOpen = Ease.Linear;

        private Transform m_scaleTransform;
		
        public MissionProgressPopup(){
        }

        protected override void OnCloseClicked() {
            base.OnCloseClicked();
            DispatchOutroStartEvent();
            transform.DOScale(Vector3.zero, 0.3f).SetEase(Ease.Linear).OnComplete(TweenOutroEnd);
            GetComponent<RectTransform>().DOMove(m_scaleTransform.position, 0.3f).SetEase(Ease.InQuart);
        }
		
        protected override void RequestPlayEvent(){
            base.RequestPlayEvent();
            DispatchOutroStartEvent();
            transform.DOScale(Vector3.zero, 0.4f).SetEase(Ease.Linear).OnComplete(TweenOutroEnd);
            GetComponent<RectTransform>().DOMove(m_scaleTransform.position, 0.3f).SetEase(Ease.InQuart);
        }
		
        protected override void OnOutroEnd() {
            m_firstItemMeter.fillAmount = 0;
            m_secondItemMeter.fillAmount = 0;
            base.OnOutroEnd();
        }

        public void PopulateMissionData(MissionPopupData data) {
            if (string.IsNullOrEmpty(data.missionId)) {
                LogIt.Error("MissionProgressPopup", "null or empty missionId");
                return;
            }

            DisplayBlurb(data);
            DisplayItemGoals(data);
        }

        public void StartAnimationForMissionPopup(Transform scaleFrom) {
            DispatchIntroStartEvent();
            m_scaleTransform = scaleFrom;
            m_scaleTransform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.1f).SetLoops(2, LoopType.Yoyo);
            transform.position = m_scaleTransform.position;
            transform.DOScale(new Vector3(1.05f, 1.05f, 1.05f), 0.3f).SetEase(Ease.Linear).OnComplete(TweenIntroEnd);
            GetComponent<RectTransform>().DOMove(Vector3.zero, 0.3f).SetEase(Ease.OutQuart);
        }

        private void TweenIntroEnd() {
            transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.Linear);
            DispatchIntroEndEvent();
        }

        private void TweenOutroEnd() {
            DispatchOutroEndEvent ();            
        }

        private void DisplayItemGoals(MissionPopupData data) {
            m_firstItemParent.SetActive(data.itemGoals.Length > 0);
            m_secondItemParent.SetActive(data.itemGoals.Length > 1);

            if (data.itemGoals.Length > 0) {
                float proportion = (float)data.itemGoals[0].currentQuantity / (float)data.itemGoals[0].totalQuantity;
                if (m_firstItemMeter == null) {
                    LogIt.Error("MissionProgressPopup", "null m_firstItemMeter");
                } else {
                    m_firstItemMeter.SetInitialValue(proportion);
                    m_firstItemMeter.fillAmount = proportion;
                }

                Debug.Log(Time.frameCount + " MissionProgressPopup first item: " + data.itemGoals[0].itemName + ", current: " + data.itemGoals[0].currentQuantity + ", total: " + data.itemGoals[0].totalQuantity + ", proportion: " + proportion);

                bool isMivilin = m_mivilinDatabase.NpcExists(data.itemGoals[0].itemName);
                if (isMivilin) {
                    m_firstItemNameText.text = m_mivilinDatabase.GetName(data.itemGoals[0].itemName);
                } else {
                    m_firstItemNameText.text = m_missionDatabase.GetItemName(data.itemGoals[0].itemName, true);
                }

                m_firstItemProgressText.text = data.itemGoals[0].currentQuantity + "/" + data.itemGoals[0].totalQuantity;

                var iconKey = isMivilin ? "mivilinBubble" : data.itemGoals [0].itemName;
                Sprite icon = m_iconDatabase.GetIcon(iconKey);
                if (icon == null) {
                    LogIt.Error("MissionProgressPopup", "Received a null sprite for " + data.itemGoals[0].itemName);
                }
                m_firstItemImage.sprite = icon;                
            }

            if (data.itemGoals.Length > 1) {
                float proportion = (float)data.itemGoals[1].currentQuantity / (float)data.itemGoals[1].totalQuantity;
                m_secondItemMeter.SetInitialValue(proportion);
                m_secondItemMeter.fillAmount = proportion;

                Debug.Log(Time.frameCount + " MissionProgressPopup second item: " + data.itemGoals[1].itemName + ", current: " + data.itemGoals[1].currentQuantity + ", total: " + data.itemGoals[1].totalQuantity + ", proportion: " + proportion);


                m_secondItemMeter.fillAmount = (float)data.itemGoals[1].currentQuantity / (float)data.itemGoals[1].totalQuantity;
                m_secondItemNameText.text = m_missionDatabase.GetItemName(data.itemGoals[1].itemName, true);
                m_secondItemProgressText.text = data.itemGoals[1].currentQuantity + "/" + data.itemGoals[1].totalQuantity;

                Sprite icon = m_iconDatabase.GetIcon(data.itemGoals[1].itemName);
                if (icon == null) {
                    LogIt.Error("MissionProgressPopup", "Received a null sprite for " + data.itemGoals[1].itemName);
                } 
                m_secondItemImage.sprite = icon;    
            }

            if (data.itemGoals.Length > 2) {
                LogIt.Error("MissionProgressPopup", "More than two item goals!");
            }
        }
		
        protected virtual void DisplayBlurb(MissionPopupData data) {
            Debug.Log("DISPLAY BLURB MISSION PROGRESS POPUP data.localizedBlurb: " + data.localizedBlurb);

            m_missionBlurbText.text = data.localizedBlurb;
        }
    }
}
