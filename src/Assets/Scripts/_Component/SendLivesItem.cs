/*
 * One friend entry in the send-lives list: shows the friend's name and a profile picture fetched
 * through FbService, and reports toggle changes with the friend's id through ToggleEvent.
 */
using System;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex {
public class SendLivesItem : MonoBehaviour {
    [SerializeField]
    private Text m_playerName;

    [SerializeField]
    private Image m_playerProfilePic;

    [SerializeField]
    private Toggle m_toggleItem;

    public Action<bool, string> ToggleEvent;

    private string m_facebookId;

    public void UpdatePlayerInfo(string fbId, string playerName) {
        m_facebookId = fbId;
        m_playerName.text = playerName;

        FbService.instance.GetProfilePicture(m_facebookId, HandleGetPictureCallback);
    }

    public void HandleToggleClicked(bool value) {
        if (ToggleEvent != null) {
            ToggleEvent(value, m_facebookId);
        }
    }

    private void HandleGetPictureCallback(string facebookID, Texture2D image) {
        // The returned id is ignored; the picture is used only when both the texture and the
        // target image exist, cut from the whole texture with a centred pivot.
        if (image != null && m_playerProfilePic != null) {
            image.filterMode = FilterMode.Bilinear;
            m_playerProfilePic.sprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(0.5f,0.5f));
            
        }
    }

    public void ActivateItem() {
        m_toggleItem.isOn = true;
        // Invoked explicitly because assigning isOn does not notify listeners when the value is
        // unchanged.
        m_toggleItem.onValueChanged.Invoke(true);
    }

    public void DisableItem() {
        m_toggleItem.isOn = false;
        m_toggleItem.onValueChanged.Invoke(false);
    }
}
}
