/*
 * Writes the coin amount for an IAP button's product into this object's Text, prefixed with "x"
 * unless that is turned off. It waits for game constants to finish loading before writing the
 * final value.
 */
using System.Collections;
using QuameVio.Frameworks.Localization;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class SetCoinQuantityBasedOnIapButton : MonoBehaviour {

    [SerializeField]
    private IAPButton m_iapButton;

    [SerializeField]
    private bool m_leadWithX = true;

    void Start () {
        StartCoroutine(DisplayCoinQuantityRoutine());
    }

    /// <summary>
    /// Writes a first value at once with errors muted, then polls once per frame until constants
    /// load. After 15 s it writes once more with errors logged, and it writes the loaded value at
    /// the end.
    /// </summary>
    private IEnumerator DisplayCoinQuantityRoutine() {
        Text text = GetComponent<Text>();
        LoadCoinQuantityText(text, m_iapButton, disableErrorLogging:true);
        if (text != null && m_iapButton != null) {
            bool setSomeKindOfCoins = false;
            float startTime = Time.time;
            while (!GameConstants.ConstantsLoaded) {
                if (!setSomeKindOfCoins && Time.time - startTime >= 15f) {
                    LoadCoinQuantityText(text, m_iapButton, disableErrorLogging: false);
                    LogIt.Error("SetCoinQuantityBasedOnIapButton", "GameConstants took more than 15 seconds to load.");
                    setSomeKindOfCoins = true;
                } 
                yield return null;
            }
            LoadCoinQuantityText(text, m_iapButton);
        }
    }

    private void LoadCoinQuantityText(Text text, IAPButton m_iapButton, bool disableErrorLogging = false) {
        string quantity = Localization.ConvertInt(GameConstants.GetCoinQuantityForIap(m_iapButton.productId, disableErrorLogging));
        if (m_leadWithX) quantity = "x" + quantity;
        text.text = quantity;
    }
}
