/*
 * Fills one leaderboard row. The rank and level are written at once, while the name and picture
 * arrive later through FbService callbacks for the given id.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
    public class LeaderboardItem : MonoBehaviour
    {
        [SerializeField]
        private Text m_playerRank;
        [SerializeField]
        private Text m_playerName;
        [SerializeField]
        private Text m_playerLevel;
        [SerializeField]
        private Image m_playerImage;

        public void Init(string fbId, int playerLevel, int playerRank)
        {
            // The level shown is two above the value passed in, so 5 is shown as 7.
            playerLevel += 2;
            m_playerLevel.text = playerLevel.ToString();
            m_playerRank.text = playerRank.ToString();

            // Both requests are sent together, and the row updates whenever each callback runs, in
            // either order.
            FbService.instance.GetUserName(fbId, HandleUsernameCallback);
            FbService.instance.GetProfilePicture(fbId, HandlePictureCallback);
        }

        private void HandlePictureCallback(string s, Texture2D image)
        {
            // A null picture keeps the sprite the image already had. Otherwise the whole texture
            // becomes a sprite pivoted at its centre.
            if (image != null)
            {
                m_playerImage.sprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(0.5f, 0.5f));
            }
        }

        private void HandleUsernameCallback(string name)
        {
            m_playerName.text = name;
        }

    }
}
