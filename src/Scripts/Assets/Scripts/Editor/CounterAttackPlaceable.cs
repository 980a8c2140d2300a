using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


public class CounterAttackPlaceable : MonoBehaviour {

    #region Events
    public event Action<CounterAttackSetting> CounterAttackSettingChanged;
    #endregion

    #region Local Members
    #region Serializable
    [SerializeField] private Toggle     m_enabledToggle             ;
    [SerializeField] private InputField m_percentHealthInputField   ;
    [SerializeField] private InputField m_numberOfAttacksInputField ;
    [SerializeField] private InputField m_coverPercentInputField    ;
    [SerializeField] private InputField m_redWeightInputField       ;
    [SerializeField] private InputField m_blueWeightInputField      ;
    [SerializeField] private InputField m_purpleWeightInputField    ;
    [SerializeField] private InputField m_yellowWeightInputField    ;
    [SerializeField] private InputField m_greenWeightInputField     ;
    [SerializeField] private InputField m_tealWeightInputField      ;
    [SerializeField] private InputField m_stoneWeightInputField     ;
    [SerializeField] private InputField m_chompyWeightInputField    ;
    [SerializeField] private InputField m_dragonFlyEggWeightInputField;
    #endregion
    #endregion

    #region Event Handlers
    private void OnEnable() {
        m_enabledToggle.onValueChanged.AddListener(ReannounceSettings);
        m_percentHealthInputField.onEndEdit.AddListener(ReannounceSettings);
        m_numberOfAttacksInputField.onEndEdit.AddListener(ReannounceSettings);
        m_coverPercentInputField.onEndEdit.AddListener(ReannounceSettings);
        m_redWeightInputField.onEndEdit.AddListener(ReannounceSettings);
        m_blueWeightInputField.onEndEdit.AddListener(ReannounceSettings);
        m_purpleWeightInputField.onEndEdit.AddListener(ReannounceSettings);
        m_yellowWeightInputField.onEndEdit.AddListener(ReannounceSettings);
        m_greenWeightInputField.onEndEdit.AddListener(ReannounceSettings);
        m_tealWeightInputField.onEndEdit.AddListener(ReannounceSettings);
        m_stoneWeightInputField.onEndEdit.AddListener(ReannounceSettings);
        m_chompyWeightInputField.onEndEdit.AddListener(ReannounceSettings);
        m_dragonFlyEggWeightInputField.onEndEdit.AddListener(ReannounceSettings);
    }

    private void OnDisable() {
        m_enabledToggle.onValueChanged.RemoveListener(ReannounceSettings);
        m_percentHealthInputField.onEndEdit.RemoveListener(ReannounceSettings);
        m_numberOfAttacksInputField.onEndEdit.RemoveListener(ReannounceSettings);
        m_coverPercentInputField.onEndEdit.RemoveListener(ReannounceSettings);
        m_redWeightInputField.onEndEdit.RemoveListener(ReannounceSettings);
        m_blueWeightInputField.onEndEdit.RemoveListener(ReannounceSettings);
        m_purpleWeightInputField.onEndEdit.RemoveListener(ReannounceSettings);
        m_yellowWeightInputField.onEndEdit.RemoveListener(ReannounceSettings);
        m_greenWeightInputField.onEndEdit.RemoveListener(ReannounceSettings);
        m_tealWeightInputField.onEndEdit.RemoveListener(ReannounceSettings);
        m_stoneWeightInputField.onEndEdit.RemoveListener(ReannounceSettings);
        m_chompyWeightInputField.onEndEdit.RemoveListener(ReannounceSettings);
        m_dragonFlyEggWeightInputField.onEndEdit.RemoveListener(ReannounceSettings);
    }

    private void ReannounceSettings(string inputIgnored) {
        AnnounceCurrentCounterAttackSetting();
    }

    private void ReannounceSettings(bool toggleIsOnIgnored) {
        AnnounceCurrentCounterAttackSetting();
    }

    private void AnnounceCurrentCounterAttackSetting() {
        if (null != CounterAttackSettingChanged) {
            var setting = new CounterAttackSetting();
            int.TryParse(m_blueWeightInputField.text , out setting.blueWeight);
            int.TryParse(m_chompyWeightInputField.text, out setting.chompyWeight);
            int.TryParse(m_coverPercentInputField.text, out setting.coverPercent);
            int.TryParse(m_dragonFlyEggWeightInputField.text ,out setting.dragonFlyWeight);
            setting.enabled = m_enabledToggle.isOn ;
            int.TryParse(m_greenWeightInputField.text       ,out setting.greenWeight);
            int.TryParse(m_percentHealthInputField.text     ,out setting.healthPercent);
            int.TryParse(m_purpleWeightInputField.text      ,out setting.purpleWeight);
            int.TryParse(m_redWeightInputField.text         ,out setting.redWeight);
            int.TryParse(m_stoneWeightInputField.text       ,out setting.stoneWeight);
            int.TryParse(m_tealWeightInputField.text        ,out setting.tealWeight);
            int.TryParse(m_yellowWeightInputField.text      ,out setting.yellowWeight);
            int.TryParse(m_numberOfAttacksInputField.text   ,out setting.numberOfAttacks);

            CounterAttackSettingChanged(setting);
        }
    }
    #endregion

    internal void Display(CounterAttackSetting counterAttackSetting) {
        m_blueWeightInputField.text = counterAttackSetting.blueWeight.ToString();
        m_chompyWeightInputField.text = counterAttackSetting.chompyWeight.ToString();
        m_coverPercentInputField.text = counterAttackSetting.coverPercent.ToString();
        m_dragonFlyEggWeightInputField.text = counterAttackSetting.dragonFlyWeight.ToString();
        m_greenWeightInputField.text = counterAttackSetting.greenWeight.ToString();
        m_percentHealthInputField.text = counterAttackSetting.healthPercent.ToString();
        m_purpleWeightInputField.text = counterAttackSetting.purpleWeight.ToString();
        m_redWeightInputField.text = counterAttackSetting.redWeight.ToString();
        m_stoneWeightInputField.text = counterAttackSetting.stoneWeight.ToString();
        m_tealWeightInputField.text = counterAttackSetting.tealWeight.ToString();
        m_yellowWeightInputField.text = counterAttackSetting.yellowWeight.ToString();
        m_numberOfAttacksInputField.text = counterAttackSetting.numberOfAttacks.ToString();
        // Last: a change of the toggle announces the setting, which by now holds the loaded values.
        m_enabledToggle.isOn = counterAttackSetting.enabled;
    }
}
