/*
 * Shows a newly offered mission: its blurb plus up to two goal rows with icon, name and "current /
 * total" text, where both progress meters start empty. PopulateMissionData sets the blurb, then
 * passes each goal to its row method. A goal naming a known NPC shows the NPC's name and the
 * shared "mivilinBubble" icon.
 */
using UnityEngine;
using UnityEngine.UI;
using QuameVio.BubbleShooter;

namespace QuameVio.Lannodex {
public class NewMissionPopup : MissionPopup {
    [SerializeField]
    private Text m_missionBlurbText;

    [SerializeField]
    private RectTransform m_firstGoalParent;

    [SerializeField]
    private Image m_firstItemImage;

    [SerializeField]
    private Text m_firstItemName;

    [SerializeField]
    private Text m_firstItemProgress;

    [SerializeField]
    private UIImagerFillMeter m_firstProgressMeter;

    [SerializeField]
    private RectTransform m_secondGoalParent;

    [SerializeField]
    private Image m_secondItemImage;

    [SerializeField]
    private Text m_secondItemName;

    [SerializeField]
    private Text m_secondItemProgress;

    [SerializeField]
    private UIImagerFillMeter m_secondProgressMeter;

    [SerializeField]
    private MivilinDatabase m_mivilinDatabase;

    [SerializeField]
    private IconDatabase m_iconDatabase;

    [SerializeField]
    private MissionDatabase m_missionDatabase;

    public void PopulateMissionData(MissionPopupData data) {
        // Unlike MissionProgressPopup, an empty missionId is only logged, and the data is still
        // displayed.
        if (string.IsNullOrEmpty(data.missionId)) {
            LogIt.Error("NewMissionPopup", "NewMissionPopup got data with a null or empty missionId");
        }

		LogIt.Log(Time.frameCount + " NewMissionPopup.PopulateMissionData got missionId " + data.missionId);

        DisplayBlurb(data);
        DisplayItemGoals(data);
    }
		
    private void DisplayItemGoals(MissionPopupData data) {
        if (data.itemGoals == null || data.itemGoals.Length <= 0) {
            LogIt.Error("NewMissionPopup", "Received data with no item goals.");
        }

        // Rows follow the goal count: one goal shows only the first row, two or more show both,
        // and goals beyond the second are ignored without a log.
        m_firstGoalParent.gameObject.SetActive(data.itemGoals.Length >= 1);
        m_secondGoalParent.gameObject.SetActive(data.itemGoals.Length >= 2);

        if (data.itemGoals.Length >= 1) DisplayFirstGoal(data.itemGoals[0]);

        if (data.itemGoals.Length >= 2) DisplaySecondGoal(data.itemGoals[1]);
    }

    private void DisplaySecondGoal(ItemGoal itemGoal) {
        bool isMivilin = m_mivilinDatabase.NpcExists(itemGoal.itemName);

        var iconKey = isMivilin ? "mivilinBubble" : itemGoal.itemName;

        m_secondItemImage.sprite = m_iconDatabase.GetIcon(iconKey);
        // Item names are looked up with false as the second argument, where MissionProgressPopup
        // passes true.
        m_secondItemName.text = isMivilin ? m_mivilinDatabase.GetName(itemGoal.itemName) : m_missionDatabase.GetItemName(itemGoal.itemName, false);
        m_secondItemProgress.text = itemGoal.currentQuantity + " / " + itemGoal.totalQuantity;

        // The meter is reset to 0 whatever currentQuantity is, so a goal at 4 / 10 still shows an
        // empty bar beside its text.
        m_secondProgressMeter.SetInitialValue(0f);
        m_secondProgressMeter.fillAmount = 0f;
    }
		
    private void DisplayFirstGoal(ItemGoal itemGoal) {
        bool isMivilin = m_mivilinDatabase.NpcExists(itemGoal.itemName);

        var iconKey = isMivilin ? "mivilinBubble" : itemGoal.itemName;

        m_firstItemImage.sprite = m_iconDatabase.GetIcon(iconKey);
        m_firstItemName.text =  isMivilin ? m_mivilinDatabase.GetName(itemGoal.itemName) : m_missionDatabase.GetItemName(itemGoal.itemName, false);
        m_firstItemProgress.text = itemGoal.currentQuantity + " / " + itemGoal.totalQuantity;

        // Same reset as the second row: the bar starts empty even when progress already exists.
        m_firstProgressMeter.SetInitialValue(0f);
        m_firstProgressMeter.fillAmount = 0f;
    }

    private void DisplayBlurb(MissionPopupData data) {
        m_missionBlurbText.text = data.localizedBlurb;
    }
}

}
