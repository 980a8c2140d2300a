/*
 * Confirm/cancel popup shown when the player is out of hearts. It shows the coin balance,
 * refreshes a heart countdown every frame from a caller-supplied delegate, and offers a friend
 * heart request only when FbService reports a login.
 */
using DG.Tweening;
using QuameVio.Frameworks.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex {
using Facebook.Unity;
public class NoHeartsPopup : BubbleShooter.ConfirmCancelPopup {
    
    [SerializeField]
    private Text m_playerCoinText;

    [SerializeField]
    private Text m_heartTimerText;

    [SerializeField]
    private Button m_heartRequestButton;

    public Transform attachPoint;

    public PrettyHeartTimerStringDelegate prettyHeartTimerDelegate;

    private int m_playerCoinCount;

    public delegate string PrettyHeartTimerStringDelegate();
    
    public int playerCoinCount {
        get { return m_playerCoinCount; }
        set {
            m_playerCoinCount = value;
            m_playerCoinText.text = m_playerCoinCount.ToString();
        }
    }

    protected override void OnIntroStart() {
        // Button visibility is decided again on each intro from the current login state.
        if(FbService.instance.IsLoggedIn) {
            m_heartRequestButton.gameObject.SetActive(true);
        } else {
            m_heartRequestButton.gameObject.SetActive(false);
        }

        base.OnIntroStart();
    }

    protected override void Update() {
        base.Update();
        // With no delegate assigned, the timer text keeps its last value.
        if (prettyHeartTimerDelegate != null) m_heartTimerText.text = prettyHeartTimerDelegate();
    }

    /// <summary>
    /// ui event
    /// </summary>
    public void HandleHeartRequestClickEvent() {
        FbService.instance.AskFriendsForHearts();
    }
}

}
