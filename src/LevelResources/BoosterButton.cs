/*
 * A booster button that shows either a quantity badge or a buy-more plus, shows a highlight while
 * the booster is active, and raises Clicked. Locking hides the whole button object, and the badge
 * visuals are refreshed whenever the lock state or the quantity changes. After EnforceActive is
 * called, an active highlight can no longer be switched by the setter, and clicks are ignored.
 * OnEnable clears that enforcement and the highlight, so each time the button is enabled it starts
 * out inactive.
 */
using UnityEngine;
using UnityEngine.UI;
using QuameVio.BubbleShooter;

public class BoosterButton : MonoBehaviour
{
    public event System.Action Clicked;
    private bool m_enforcedActive;
    [SerializeField]
    Button m_button;
    [SerializeField]
    Text m_quantityText;
    [SerializeField]
    Image m_buyMorePlus;
    [SerializeField]
    Image m_quantityBackground;
    [SerializeField]
    Image m_boosterActiveHighlight;

    public bool isLocked {
        get {
            // Locked is the inverse of activeSelf, so locking deactivates this whole GameObject,
            // not just the Button component.
            return !gameObject.activeSelf;
        }
        set {
            gameObject.SetActive(!value);
            UpdateQuantityPlus();
        }
    }

    public bool isBoosterActive {
        get {
            return m_boosterActiveHighlight.gameObject.activeSelf;
        }
        set {
            // The assignment is skipped only when the highlight is already on and enforcement is
            // set; for example, if the button is enforced and active, setting false has no effect.
            // If it is enforced but not active, setting true still applies.
            if (!isBoosterActive || !m_enforcedActive)
            {
                m_boosterActiveHighlight.gameObject.SetActive(value);
            }
        }
    }

    public void EnforceActive()
    {
        m_enforcedActive = true;
    }

    int m_quantity;
    public int quantity {
        get {
            return m_quantity;
        }
        set {
            m_quantity = value;
            UpdateQuantityPlus();
        }
    }

    void UpdateQuantityPlus()
    {
        if (m_quantity < 0)
        {
            LogIt.Error("BoosterButton", "m_quantity is " + m_quantity);
        }

        // A quantity of 0 or less shows the plus; a quantity above 0 shows the count and its
        // background; a locked button shows neither. A negative quantity is logged and then
        // displayed like 0.
        m_buyMorePlus.gameObject.SetActive(!isLocked && m_quantity <= 0);
        m_quantityBackground.gameObject.SetActive(!isLocked && m_quantity > 0);

        m_quantityText.text = m_quantity.ToString();
        m_quantityText.gameObject.SetActive(!isLocked && m_quantity > 0);
    }


    void OnEnable()
    {
        // Adding the listener on enable and removing it on disable keeps a single subscription
        // across repeated enable and disable cycles.
        m_button.onClick.AddListener(HandleButtonClick);

        // Enforcement is cleared first so that the setter below is not blocked and the highlight
        // really turns off.
        m_enforcedActive = false;
        isBoosterActive = false;
    }

    void OnDisable()
    {
        m_button.onClick.RemoveListener(HandleButtonClick);
    }

    void HandleButtonClick()
    {
        if (isLocked || InputLocker.IsLocked(InputLocker.Inputs.BOOST)) { return; }

        // While the booster is enforced and active, clicks are dropped, so listeners cannot toggle
        // it off.
        if (isBoosterActive && m_enforcedActive) { return; }

        // An event with no subscribers is null, so invoking it without this check would throw.
        if (Clicked == null)
        {
            LogIt.Error("BoosterButton", "Clicked but no one was listening.");
            return;
        }

        Clicked();
    }
}
