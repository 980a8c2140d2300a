/*
 * Close popup confirming a purchase: it shows the product icon and a quantity, plays an optional
 * sound when the intro starts, and lets a second button close it too.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace QuameVio.Lannodex {
public class PurchaseSuccessPopup : BubbleShooter.ClosePopup {
    [SerializeField]
    private Button m_extraCloseButton;

    [SerializeField]
    private Text m_coinQuantityText;

    [SerializeField]
    private Image m_itemImage;

    [SerializeField]
    private AudioClip m_purchaseSFX;

    private int m_coinQuantity;

    // Properties...

    public int quantity { 
        get { return m_coinQuantity; } 
        set { 
            m_coinQuantity = value; 
            m_coinQuantityText.text = "x" + m_coinQuantity;

            // Quantities of 1 or less hide the label; for example, 1 shows nothing while 5 shows
            // "x5".
            if (m_coinQuantity <= 1) {
                m_coinQuantityText.gameObject.SetActive(false);
            } else {
                m_coinQuantityText.gameObject.SetActive(true);
            }
        } 
    }

    public Sprite productIcon {
        get { return m_itemImage.sprite; }
        set {
            m_itemImage.sprite = value;
        }
    }

    // UI Events...

    protected override void OnEnable() {
        // Added on enable and removed on disable, so repeated enabling does not stack listeners on
        // the extra button.
        m_extraCloseButton.onClick.AddListener(OnCloseClicked);
        base.OnEnable();
    }

    protected override void OnDisable() {
        base.OnDisable();
        m_extraCloseButton.onClick.RemoveListener(OnCloseClicked);
    }

    // Virtuals...

    protected override void OnIntroStart () {
        base.OnIntroStart ();
        PlaySFX ();
    }

    // Helpers...

    private void PlaySFX () {
        // With no clip assigned, the purchase plays silently.
        if (m_purchaseSFX != null) {
            AudioManager.instance.PlaySoundEffect(m_purchaseSFX);
        }
    }
}

}
